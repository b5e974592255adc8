/*
 * A Xamarin.Forms button that shows one day in a calendar grid. Its bindable properties hold the
 * date, the selection and out-of-month flags, a today flag and the selection colors. DayToDisplay
 * and ComputedTextColor are read-only values worked out from those properties. Change callbacks on
 * Date, IsSelected and IsOutOfMonth raise property-changed notifications for these computed values
 * so that bindings to them refresh.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomCalendarButton : Button
    {
        /// <summary>
        /// Date is nullable, and null means the cell shows no number. Changes go through
        /// OnDateChanged.
        /// </summary>
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(CustomCalendarButton), default(DateTime?),
                BindingMode.OneWay, null, OnDateChanged);

        /// <summary>
        /// IsSelected and IsOutOfMonth share one callback because both feed ComputedTextColor.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(CustomCalendarButton), default(bool),
                BindingMode.OneWay, null, OnComputedTextColorChanged);

        public static readonly BindableProperty IsOutOfMonthProperty =
            BindableProperty.Create(nameof(IsOutOfMonth), typeof(bool), typeof(CustomCalendarButton), default(bool),
                BindingMode.OneWay, null, OnComputedTextColorChanged);

        /// <summary>
        /// Defaults to blue, with SelectionTextColor defaulting to white.
        /// </summary>
        public static readonly BindableProperty SelectionBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectionBackgroundColor), typeof(Color), typeof(CustomCalendarButton),
                Color.Blue, BindingMode.OneWay);

        public static readonly BindableProperty SelectionTextColorProperty =
            BindableProperty.Create(nameof(SelectionTextColor), typeof(Color), typeof(CustomCalendarButton),
                Color.White, BindingMode.OneWay);

        public bool IsToday
        {
            get => (bool) GetValue(IsTodayProperty);
            set => SetValue(IsTodayProperty, value);
        }

        /// <summary>
        /// IsToday has no change callback and feeds neither computed value.
        /// </summary>
        public static readonly BindableProperty IsTodayProperty =
            BindableProperty.Create(nameof(IsToday), typeof(bool), typeof(CustomCalendarButton), false);

        public Color SelectionBackgroundColor
        {
            get => (Color) GetValue(SelectionBackgroundColorProperty);
            set => SetValue(SelectionBackgroundColorProperty, value);
        }

        public Color SelectionTextColor
        {
            get { return (Color) GetValue(SelectionTextColorProperty); }
            set { SetValue(SelectionTextColorProperty, value); }
        }

        public DateTime? Date
        {
            get => (DateTime?) GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        public bool IsSelected
        {
            get => (bool) GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public bool IsOutOfMonth
        {
            get => (bool) GetValue(IsOutOfMonthProperty);
            set => SetValue(IsOutOfMonthProperty, value);
        }

        /// <summary>
        /// A Date whose Day is 7 gives "7", and a null Date gives an empty string.
        /// </summary>
        public string DayToDisplay => Date.HasValue ? Date.Value.Day.ToString() : string.Empty;

        public Color ComputedTextColor
        {
            get
            {
                // Selection takes precedence, so a selected out-of-month day uses
                // SelectionTextColor. A day with neither flag set is black.
                if (IsSelected)
                {
                    return SelectionTextColor;
                }
                else if (IsOutOfMonth)
                {
                    return Color.FromHex("#6b6b6b");
                }

                return Color.Black;
            }
        }

        public CustomCalendarButton()
        {
            // Loads the compiled XAML for this control.
            InitializeComponent();
        }

        private static void OnComputedTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is CustomCalendarButton customCalendarButton)
            {
                // ComputedTextColor has no bindable property behind it, so bindings to it only
                // update when this notification is raised by hand.
                customCalendarButton.OnPropertyChanged(nameof(ComputedTextColor));
            }
        }

        private static void OnDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is CustomCalendarButton customCalendarButton)
            {
                // A date change raises notifications for both computed values.
                customCalendarButton.OnPropertyChanged(nameof(DayToDisplay));
                customCalendarButton.OnPropertyChanged(nameof(ComputedTextColor));
            }
        }
    }
}
