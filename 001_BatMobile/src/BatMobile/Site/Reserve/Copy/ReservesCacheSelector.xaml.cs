/*
 * Shows a popup for picking one cached reserve and passes the pick back to a waiting caller.
 * WaitForChoice creates a new completion source and awaits it. Tapping a reserve closes the popup
 * and completes it with that reserve; the close command or the back button completes it with null.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Controls;
using BatMobile.Site.Reserve.Base;

namespace BatMobile.Site.Reserve.Copy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReservesCacheSelector : PopupPageBase
	{
		/// <summary>
		/// Only WaitForChoice sets this, so a result that arrives before that call is dropped by
		/// the ?. checks.
		/// </summary>
		private TaskCompletionSource<ReserveViewModelBase> _tcsSelection;

		public Command<object> ReserveTappedCommand { get; set; }
		public Command CloseCommand { get; set; }
		
		public ReservesCacheSelector(CachedReservesViewModel vm)
		{
			BindingContext = vm;

			CloseCommand = new Command(async () => await Close());
			ReserveTappedCommand = new Command<object>(async res => await SelectReserve(res));

			InitializeComponent();
		}

		private async Task SelectReserve(object res)
		{
			var reserve = res as ReserveViewModelBase;
			// Taps on items that are not reserves are ignored and leave the popup open.
			if (reserve != null)
			{
				await DisplayPopupService.Instance.ClosePopupAsync(this);
				_tcsSelection?.TrySetResult(reserve);
			}
		}

		private async Task Close()
		{
			await DisplayPopupService.Instance.ClosePopupAsync(this);
			_tcsSelection?.TrySetResult(null);

		}

		protected override bool OnBackButtonPressed()
		{
			Close();

			// Returning true stops the default back navigation, leaving Close to dismiss the
			// popup.
			return true;
		}

		public async Task<ReserveViewModelBase> WaitForChoice()
		{
			_tcsSelection = new TaskCompletionSource<ReserveViewModelBase>();

			var answer = await _tcsSelection.Task;

			return answer;
		}
	}

}
