/*
 * Shows notification popups stacked down the screen and removes them again.
 * LaunchNewNotificationAsync holds a static async lock while it gives each popup the next index
 * and a vertical offset, adds it to a shared static list, pushes it through DisplayPopupService,
 * and then drops the oldest popup if more than eight are listed. Each popup starts a timer when it
 * appears and closes itself once its duration has passed. Disappearing removes a popup from the
 * list and, when it held the top index, recomputes the highest index.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Services;
using Nito.AsyncEx;
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace BatMobile.SDK.Controls.Notification
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationPopup : PopupPageBase
	{
		#region Attributes & Properties

		/// <summary>
		/// Makes each LaunchNewNotificationAsync call finish its index assignment, list add, push
		/// and trimming before the next call starts.
		/// </summary>
		private static readonly AsyncLock _mutex = new AsyncLock();

		/// <summary>
		/// Holds the largest index in the list, or -1 when the list is empty; a new popup takes
		/// this value plus one.
		/// </summary>
		private static int _highestIndex = -1;

		private const int MaximumCount = 8;
		private const int _popupHeight = 55;
		private const int _margin = 5;

		private double _positionY;

		/// <summary>
		/// Is set when the auto-close delay starts and cleared on disappearing, so a popup that is
		/// already gone is not closed a second time when the delay ends.
		/// </summary>
		private bool _needsToBeClose = false;

		public NotificationInfos Notification { get; }
		public int Index { get; private set; }
		public double PositionY
		{
			get => _positionY;
			set
			{
				_positionY = value;
				OnPropertyChanged();
			}
		}

		public Command CloseCommand { get; set; }
		public MutexAsyncCommand LaunchOptionTaskCommand { get; set; }

		static List<NotificationPopup> _popupsList = new List<NotificationPopup>();

		public string AwesomeIcon
			=> Notification.Mode switch
			{
				NotificationMode.Success => '\uF058'.ToString(),
				NotificationMode.Failure => '\uF06A'.ToString(),
				NotificationMode.Warning => '\uF071'.ToString(),
				NotificationMode.Info => '\uF05A'.ToString(),
				_ => '\uF05A'.ToString(),
			};

		public Color MainColor
			=> Notification.Mode switch
			{
				NotificationMode.Success => Color.FromHex("#339f7b"),
				NotificationMode.Failure => Color.FromHex("#a80511"),
				NotificationMode.Warning => Color.FromHex("#e5a300"),
				NotificationMode.Info => Color.FromHex("#48545e"),
				_ => Color.FromHex("#48545e"),
			};

		public Color IconBackColor
			=> Notification.Mode switch
			{
				NotificationMode.Success => Color.FromHex("#39b189"),
				NotificationMode.Failure => Color.FromHex("#bb0613"),
				NotificationMode.Warning => Color.FromHex("#ffb500"),
				NotificationMode.Info => Color.FromHex("#505e69"),
				_ => Color.FromHex("#505e69"),
			};

		public Color UnderlyingColor
			=> Notification.Mode switch
			{
				NotificationMode.Success => Color.FromHex("#2c6d57"),
				NotificationMode.Failure => Color.FromHex("#70040b"),
				NotificationMode.Warning => Color.FromHex("#996d00"),
				NotificationMode.Info => Color.FromHex("#30383f"),
				_ => Color.FromHex("#30383f"),
			};

		#endregion Attributes & Properties

		#region Constructors

		NotificationPopup(NotificationInfos notifInfos, int positionY)
		{
			Notification = notifInfos;
			PositionY = positionY;
			CloseCommand = new Command(async () => await Close());
            // The command can run only while the notification option carries a task.
            LaunchOptionTaskCommand = new MutexAsyncCommand(LaunchOptionTaskAsync, () => Notification.Option.Task != null);
			InitializeComponent();
		}

        #endregion Constructors

        #region Methods

        private async Task LaunchOptionTaskAsync()
		{
			if (Notification.Option.Task != null)
			{
				// The popup is closed before the option task is awaited.
				await Close();
				await Notification.Option.Task.Invoke();
			}
		}

		async Task Close()
		{
			await DisplayPopupService.Instance.ClosePopupAsync(this);
		}

		async Task StartDelay()
		{
			// A duration of zero or less skips the timer, so the popup stays until it is closed
			// some other way.
			if (Notification.Duration > 0)
			{
				_needsToBeClose = true;

				await Task.Delay(Notification.Duration);
				if (_needsToBeClose)
				{
					await DisplayPopupService.Instance.ClosePopupAsync(this);
				}
			}
		}

		#region Static Methods

		protected static async Task ManageExtraNotificationsIfNecessaryAsync()
		{
			// With nine popups listed, the first one added is removed and the other eight are
			// renumbered 0 to 7.
			if (_popupsList.Count > MaximumCount)
			{
				var firstPopup = _popupsList.First();

				_popupsList.Remove(firstPopup);
				await DisplayPopupService.Instance.ClosePopupAsync(firstPopup);
				await Task.Delay(100);

				for (var i = 0; i < _popupsList.Count; i++)
				{
					var notification = _popupsList[i];
					notification.Index = i;
					// Both the frame translation and the PositionY property are moved to the new
					// slot.
					notification.mainFrame.TranslationY = notification.PositionY = GetNotificationPosition(i);
				}

				UpdateHighestIndex();
			}
		}

		protected static void UpdateHighestIndex() 
			=> _highestIndex = _popupsList.Count > 0
				? _popupsList.Max(item => item.Index)
				: -1;

		/// <summary>
		/// Each slot is 55 high with a gap of 5, so index 0 gives 55 and index 2 gives 55*3 + 5*2 =
		/// 175.
		/// </summary>
		protected static int GetNotificationPosition(int notificationIndex)
			=> _popupHeight * (notificationIndex + 1) + _margin * notificationIndex;

		#endregion Static Methods

		#endregion Methods

		#region Overridden Methods

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The delay is discarded rather than awaited, so OnAppearing returns at once.
			_ = StartDelay();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			_needsToBeClose = false;

			_popupsList.Remove(this);

			// Removing a lower index leaves the maximum unchanged, so the maximum is recomputed
			// only when this popup held it.
			if (Index == _highestIndex)
			{
				UpdateHighestIndex();
			}
		}

		#endregion Overridden Methods

		#region Public Methods

		public static async Task LaunchNewNotificationAsync(string text, NotificationMode mode = NotificationMode.Info, int duration = 4000, NotificationOption option = null)
		{
			using (await _mutex.LockAsync())
			{
				// When no popups are listed, _highestIndex is -1, so the new popup gets index 0
				// and position 55.
				var index = ++_highestIndex;
				var positionY = GetNotificationPosition(index);
				var popup = new NotificationPopup(new NotificationInfos(text, mode, duration, option), positionY)
				{
					Index = index
				};

				_popupsList.Add(popup);
				await DisplayPopupService.Instance.PushPopupAsync(popup);
				// Trimming runs after the push, so the list briefly holds one popup over the
				// maximum.
				await ManageExtraNotificationsIfNecessaryAsync();
			}
		}

		#endregion Public Methods
	}
}
