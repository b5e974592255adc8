/*
 * Shows a popup for editing an appointment, bound to the AppointmentEditionViewModel passed to the
 * constructor. While the page is visible it listens to the view model's UnvalidTimeSelected event,
 * resets both time pickers to the view model's start and end times, and flashes the time range
 * frame. Commands close the popup through DisplayPopupService or focus a time picker when the view
 * model allows editing. Calendar swipes step the month, a downward title swipe closes the page,
 * and slider changes give a haptic click.
 */
using BatMobile.Services;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.Calendar;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SwipeDirection = Xamarin.Forms.SwipeDirection;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentPopup : CustomPopupPage
    {
        /// <summary>
        /// The commands are set before InitializeComponent because their setters raise no change
        /// notification, so bindings resolved while the XAML loads would otherwise see null.
        /// </summary>
        public AppointmentPopup(AppointmentEditionViewModel vm)
        {
            ClosePopupCommand = new MutexAsyncCommand(ClosePopupAsync);

            OpenTimePickerCommand = new Command<TimePicker>(picker => OpenTimePicker(picker));

            _vmUnvalidTimeSelectedHandler = new WeakEventHandler<EventArgs>(OnUnvalidTimeSelected);

            BindingContext = vm;

            InitializeComponent();
        }

        private void OnUnvalidTimeSelected(object sender, EventArgs e)
        {
            if (BindingContext is AppointmentEditionViewModel vm)
            {
                lowerTimePicker.Time = vm.StartTime;
                upperTimePicker.Time = vm.EndTime;
            }

            // Flashes the range frame so the user sees that the chosen range was rejected and
            // reset.
            timeRangeFrame.FadeBackgroundColor(Color.FromHex("#ff776e"), 1, 100, 100, 1200);
        }

        private void OpenTimePicker(TimePicker picker)
        {
            if (BindingContext is AppointmentEditionViewModel vm)
            {
                // A read-only appointment leaves the picker unfocused, so no time can be chosen.
                if (vm.CanEdit)
                {
                    picker.Focus();
                }
            }
        }

        public ICommand ClosePopupCommand { get; private set; }

        public Command<TimePicker> OpenTimePickerCommand { get; private set; }


        private async Task ClosePopupAsync()
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
        }

        void CustomCalendarSwipedLeft(object sender, SwipedEventArgs e)
        {
            calendar.AddMonth(1);

        }

        void CustomCalendarSwipedRight(object sender, SwipedEventArgs e)
        {
            calendar.AddMonth(-1);
        }

        private void RangeSlider_LowerValueChanged(object sender, System.EventArgs e)
        {
            PerformHapticFeedback();
            _lowerValueHasBeenInitialized = true;
        }

        private void RangeSlider_UpperValueChanged(object sender, System.EventArgs e)
        {
            PerformHapticFeedback();
            _upperValueHasBeenInitialized = true;
        }

        private void PerformHapticFeedback()
        {
            // No click is given until each slider has raised at least one change. The first lower
            // change runs this with its flag still false, so it stays silent.
            if (_lowerValueHasBeenInitialized && _upperValueHasBeenInitialized)
            {
                try
                {
                    HapticFeedback.Perform(HapticFeedbackType.Click);
                }
                catch
                {
                    // not a mobile device, cancel haptic feedback
                }
            }
        }

        /// <summary>
        /// This is an async void event handler, so an exception from closing is not returned to any
        /// caller.
        /// </summary>
        private async void TitleSwipeChanged(object sender, SwipedEventArgs e)
        {
            if (e.Direction.Equals(SwipeDirection.Down))
            {
                await ClosePopupAsync();
            }
        }

        protected override void OnAppearing()
        {
            // Subscribing here and unsubscribing in OnDisappearing keeps one subscription per
            // appearance; the cast throws if BindingContext was replaced by another type.
            base.OnAppearing();
            ((AppointmentEditionViewModel)BindingContext).UnvalidTimeSelected += _vmUnvalidTimeSelectedHandler.Handler;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((AppointmentEditionViewModel)BindingContext).UnvalidTimeSelected -= _vmUnvalidTimeSelectedHandler.Handler;
        }

        private WeakEventHandler<EventArgs> _vmUnvalidTimeSelectedHandler;

        private bool _lowerValueHasBeenInitialized;
        private bool _upperValueHasBeenInitialized;
    }
}
