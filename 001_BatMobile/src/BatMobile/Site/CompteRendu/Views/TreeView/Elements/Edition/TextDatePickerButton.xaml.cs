/*
 * A ContentView that shows a date as text and lets the user pick or clear it. Tapping calls
 * CalendarServices.PickDateAsync, seeded with the current date, and writes any DateTime it returns
 * back into the two-way Date property. DateText and ShowResetButton are plain computed getters, so
 * changes to Date or CalendarDateType raise their notifications by hand.
 * ApplicationServices.NO_DATE_SELECTED is the value that means no date.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BatMobile.SDK.Controls.Calendar;

using SolbeRia.XForms.SDK.Utils;


using BatMobile.Skeleton;
using BatMobile.Services;
using SolbeRia.XForms.SDK;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextDatePickerButton : ContentView
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TextDatePickerButton), Color.Black, BindingMode.OneWay);
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(TextDatePickerButton), string.Empty, BindingMode.OneWay);
        public static readonly BindableProperty CanResetProperty = BindableProperty.Create(nameof(CanReset), typeof(bool), typeof(TextDatePickerButton), true, BindingMode.OneWay);

        /// <summary>
        /// Starts at the no-date value and binds TwoWay, so a picked or reset date flows back to
        /// the bound source.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(TextDatePickerButton), ApplicationServices.NO_DATE_SELECTED, BindingMode.TwoWay, propertyChanged: OnDateChanged);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(TextDatePickerButton), 15d, BindingMode.OneWay);

        public static readonly BindableProperty CalendarDateTypeProperty = BindableProperty.Create(nameof(CalendarDateType), typeof(CalendarDateMode), typeof(TextDatePickerButton), CalendarDateMode.Day, BindingMode.OneWay, propertyChanged: OnTypeChanged);

        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public bool CanReset
        {
            get { return (bool)GetValue(CanResetProperty); }
            set { SetValue(CanResetProperty, value); }
        }
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        /// <summary>
        /// With no date and CanReset true, this shows the placeholder wording. Otherwise Date is
        /// formatted: Day mode gives date only, any other mode gives date and time. With CanReset
        /// false, the no-date value itself gets formatted.
        /// </summary>
        public string DateText => Date == ApplicationServices.NO_DATE_SELECTED && CanReset ? Wording.Minutes.toDefine : DateFormatExtensions.GetDateToString(CalendarDateType == CalendarDateMode.Day ? DateFormat.Date : DateFormat.DateTime, Date);
        /// <summary>
        /// Reset is offered only when a real date is set and resetting is allowed.
        /// </summary>
        public bool ShowResetButton => Date != ApplicationServices.NO_DATE_SELECTED && CanReset;
        public CalendarDateMode CalendarDateType
        {
            get { return (CalendarDateMode)GetValue(CalendarDateTypeProperty); }
            set { SetValue(CalendarDateTypeProperty, value); }
        }


        public TextDatePickerButton()
        {
            InitializeComponent();
        }
        private static void OnTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TextDatePickerButton textDatePicker = bindable as TextDatePickerButton;
            if (textDatePicker == null)
                return;
            // The mode only changes the format, so only DateText needs refreshing here.
            textDatePicker.OnPropertyChanged(nameof(DateText));
        }
        private static void OnDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TextDatePickerButton textDatePicker = bindable as TextDatePickerButton;
            if (textDatePicker == null)
                return;
            // Both computed properties depend on Date, so both are notified.
            textDatePicker.OnPropertyChanged(nameof(DateText));
            textDatePicker.OnPropertyChanged(nameof(ShowResetButton));
        }

        /// <summary>
        /// Set while the picker is awaited, so repeated taps do not open a second picker.
        /// </summary>
        bool _isPicking = false;
        private async void OnDateTapped(object sender, EventArgs e)
        {
            if (_isPicking) return;

            _isPicking = true;

            // The no-date value becomes null, so the picker opens without a preselected date.
            DateTime? initialDate = null;
            if (Date != ApplicationServices.NO_DATE_SELECTED)
                initialDate = Date;

            // The pattern match assigns Date only when the result is a DateTime. A null result
            // leaves Date unchanged.
            if (await CalendarServices.PickDateAsync(CalendarDateType, initialDate) is DateTime startDate)
            {
                Date = startDate;
            }

            _isPicking = false;
        }
        private void OnResetTapped(object sender, EventArgs e)
        {
            // Setting the no-date value runs OnDateChanged, which shows the placeholder again and
            // hides the reset button.
            this.Date = ApplicationServices.NO_DATE_SELECTED;
        }
    }
}
