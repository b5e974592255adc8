/*
 * Shows short-lived notification popups that stack down the screen. LaunchNewNotificationAsync
 * takes the next slot number from a static counter, turns it into a vertical offset, records the
 * popup in a shared static list and pushes it through DisplayPopupService. When the page appears,
 * a timer closes it after its duration unless it has already gone. When it disappears, it leaves
 * the list, and the counter is reset if it held the highest slot. NotificationMode selects the
 * icon character and the three colours.
 */
using BatMobile.Services;
using System.Threading.Tasks;
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPopup : PopupPageBase
    {
        /// <summary>
        /// Holds the highest slot index among open popups, or -1 when none are open, so the next
        /// launch gets that value plus one.
        /// </summary>
        private static int _lowestIndex = -1;
        /// <summary>
        /// Shared by all instances; OnDisappearing uses it to recompute the counter from the popups
        /// still open.
        /// </summary>
        private static List<NotificationPopup> _popupsList = new List<NotificationPopup>();
        private const int _defaultDuration = 4000;
        private const int _popupHeight = 55;
        private const int _margin = 5;
        private int index;

        /// <summary>
        /// Set when the auto-close timer starts and cleared on disappearing, so a popup already
        /// closed by hand is not closed a second time when the timer ends.
        /// </summary>
        bool _needsToBeClose;

        public String NotificationText { get; set; }
        public int PositionY { get; set; }
        public NotificationMode NotificationMode { get; set; }
        public int NotificationDuration { get; set; }
        public Command CloseCommand { get; set; }


        /// <summary>
        /// Returns a one-character string picked by mode; any mode not listed falls back to the
        /// Info character.
        /// </summary>
        public String AwesomeIcon
        {
            get
            {
                switch (NotificationMode)
                {
                    case NotificationMode.Success:
                        return (char)0xF058 + "";
                    case NotificationMode.Failure:
                        return (char)0xF06A + "";
                    case NotificationMode.Warning:
                        return (char)0xF071 + "";
                    case NotificationMode.Info:
                    default:
                        return (char)0xF05A + "";
                }
            }
        }

        public Color MainColor
        {
            get
            {
                switch (NotificationMode)
                {
                    case NotificationMode.Success:
                        return Color.FromHex("#339f7b");
                    case NotificationMode.Failure:
                        return Color.FromHex("#a80511");
                    case NotificationMode.Warning:
                        return Color.FromHex("#e5a300");
                    case NotificationMode.Info:
                    default:
                        return Color.FromHex("#48545e");
                }
            }
        }

        public Color IconBackColor
        {
            get
            {
                switch (NotificationMode)
                {
                    case NotificationMode.Success:
                        return Color.FromHex("#39b189");
                    case NotificationMode.Failure:
                        return Color.FromHex("#bb0613");
                    case NotificationMode.Warning:
                        return Color.FromHex("#ffb500");
                    case NotificationMode.Info:
                    default:
                        return Color.FromHex("#505e69");
                }
            }
        }

        public Color UnderlyingColor
        {
            get
            {
                switch (NotificationMode)
                {
                    case NotificationMode.Success:
                        return Color.FromHex("#2c6d57");
                    case NotificationMode.Failure:
                        return Color.FromHex("#70040b");
                    case NotificationMode.Warning:
                        return Color.FromHex("#996d00");
                    case NotificationMode.Info:
                    default:
                        return Color.FromHex("#30383f");
                }
            }
        }

        /// <summary>
        /// Private, so popups are created only through LaunchNewNotificationAsync, which also
        /// assigns the slot index and registers the popup.
        /// </summary>
        private NotificationPopup(String text, NotificationMode mode, int duration, int positionY)
        {
            NotificationText = text;
            NotificationMode = mode;
            NotificationDuration = duration;
            PositionY = positionY;
            CloseCommand = new Command(async () => {
              await Close();
            });
            // The properties are assigned first, so they already hold their values when the page's
            // markup is loaded.
            InitializeComponent();
        }

        async Task Close()
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);        
        }

        async Task StartDelay()
        {
            // A duration of zero or less turns off auto-close; the popup then stays until
            // CloseCommand runs.
            if (NotificationDuration > 0)
            {
                _needsToBeClose = true;
                await Task.Delay(NotificationDuration);
                if (_needsToBeClose)            
                    await DisplayPopupService.Instance.ClosePopupAsync(this);
                
            }
         }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited, so OnAppearing returns while the delay keeps running.
            StartDelay();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _needsToBeClose = false;
            _popupsList.Remove(this);
            // Only the popup in the highest slot lowers the counter. With slots 0, 1 and 2 open,
            // closing 2 resets it to 1, so the next popup reuses slot 2. Closing 1 leaves it at 2,
            // so the gap stays and the next popup takes slot 3.
            if (index == _lowestIndex)
                _lowestIndex = _popupsList.Count > 0 ? _popupsList.Max(item => item.index) : -1;
        }


        public static async Task LaunchNewNotificationAsync(String text, NotificationMode mode = NotificationMode.Info, int duration = _defaultDuration)
        {
            var index = ++_lowestIndex;
            // Slot 0 gives y = 55, and slot 2 gives 55 * 3 + 5 * 2 = 175, so each popup sits one
            // height plus one margin below the one before.
            var y = (_popupHeight * (index + 1)) + _margin * index;
            var notification = new NotificationPopup(text, mode, duration, y);
            notification.index = index;
            _popupsList.Add(notification);
            await DisplayPopupService.Instance.PushPopupAsync(notification);

        }
    }
}
