/*
 * Shows a date picker in a popup page bound to the given view model, and moves its calendar one
 * month per horizontal swipe.
 */
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.Calendar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.Calendar.BottomSheetDatePicker
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomSheetDatePicker : CustomPopupPage
    {
        public BottomSheetDatePicker(BottomSheetDatePickerViewModel vm)
        {
            // Assigned before InitializeComponent so the XAML elements inherit the view model as
            // they are built.
            BindingContext = vm;

            InitializeComponent();
        }

        private void CustomCalendarSwipedLeft(object sender, SwipedEventArgs e)
        {
            // A left swipe moves the calendar forward one month.
            calendar.AddMonth(1);
        }

        private void CustomCalendarSwipedRight(object sender, SwipedEventArgs e)
        {
            // A right swipe passes -1 to move back one month.
            calendar.AddMonth(-1);
        }
    }
}
