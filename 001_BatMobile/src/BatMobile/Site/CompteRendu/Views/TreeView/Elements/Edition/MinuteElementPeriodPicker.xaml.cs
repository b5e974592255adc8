/*
 * Provides a two-date period control with a start (primary) date and an end (secondary) date, plus
 * titles, per-date enable flags, a calendar mode and a layout orientation. A tap runs
 * SelectDateCommand, which opens either a range calendar or a single-date calendar and writes the
 * result back through SetDate. In week mode, SetDate moves each real date to its Monday. Changes
 * to either date or to the mode raise notifications for the two computed text properties so their
 * bindings refresh. ResetDateCommand sets one limit back to the NO_DATE_SELECTED sentinel.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Services;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Skeleton;
using BatMobile.SDK.Controls.Calendar;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MinuteElementPeriodPicker : ContentView
	{
		public static readonly BindableProperty PrimaryTitleProperty = BindableProperty.Create(
			nameof(PrimaryTitle),
			typeof(string),
			typeof(MinuteElementPeriodPicker),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.OneWay
		);

		public static readonly BindableProperty SecondaryTitleProperty = BindableProperty.Create(
			nameof(SecondaryTitle),
			typeof(string),
			typeof(MinuteElementPeriodPicker),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.OneWay
		);

		/// <summary>
		/// Two-way binding lets a date picked here flow back to the bound source. The default is
		/// the sentinel, which means no date has been chosen.
		/// </summary>
		public static readonly BindableProperty PrimaryDateProperty = BindableProperty.Create(
			nameof(PrimaryDate),
			typeof(DateTime),
			typeof(MinuteElementPeriodPicker),
			defaultValue: ApplicationServices.NO_DATE_SELECTED,
			propertyChanged: (b, o, n) => { if (b is MinuteElementPeriodPicker timePicker) timePicker.RefreshProperties(); },
			defaultBindingMode: BindingMode.TwoWay
		);

		public static readonly BindableProperty SecondaryDateProperty = BindableProperty.Create(
			nameof(SecondaryDate),
			typeof(DateTime),
			typeof(MinuteElementPeriodPicker),
			defaultValue: ApplicationServices.NO_DATE_SELECTED,
			propertyChanged: (b, o, n) => { if (b is MinuteElementPeriodPicker timePicker) timePicker.RefreshProperties(); },
			defaultBindingMode: BindingMode.TwoWay
		);

		/// <summary>
		/// Changing the mode also refreshes both texts, because GetDateAsText formats dates through
		/// DateMode.
		/// </summary>
		public static readonly BindableProperty DateModeProperty = BindableProperty.Create(nameof(DateMode),
			typeof(CalendarDateMode),
			typeof(MinuteElementPeriodPicker),
			defaultValue: CalendarDateMode.Day,
			propertyChanged: (b, o, n) => { if (b is MinuteElementPeriodPicker timePicker) timePicker.RefreshProperties(); },
			defaultBindingMode: BindingMode.OneWay
		);

		public static readonly BindableProperty IsSecondaryDateEnabledProperty = BindableProperty.Create(nameof(IsSecondaryDateEnabled),
			typeof(bool),
			typeof(MinuteElementPeriodPicker),
			defaultValue: true,
			defaultBindingMode: BindingMode.OneWay
		);

		public static readonly BindableProperty IsPrimaryDateEnabledProperty = BindableProperty.Create(nameof(IsPrimaryDateEnabled),
			typeof(bool),
			typeof(MinuteElementPeriodPicker),
			defaultValue: true,
			defaultBindingMode: BindingMode.OneWay
		);

		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(
			nameof(Orientation),
			typeof(StackOrientation),
			typeof(MinuteElementPeriodPicker),
			defaultValue: StackOrientation.Horizontal,
			defaultBindingMode: BindingMode.OneWay
		);

        public StackOrientation Orientation { get => (StackOrientation) GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public bool IsPrimaryDateEnabled { get => (bool) GetValue(IsPrimaryDateEnabledProperty); set => SetValue(IsPrimaryDateEnabledProperty, value); }
        public bool IsSecondaryDateEnabled { get => (bool) GetValue(IsSecondaryDateEnabledProperty); set => SetValue(IsSecondaryDateEnabledProperty, value); }
        public CalendarDateMode DateMode { get => (CalendarDateMode) GetValue(DateModeProperty); set => SetValue(DateModeProperty, value); }
        public string PrimaryTitle { get => (string) GetValue(PrimaryTitleProperty); set => SetValue(PrimaryTitleProperty, value); }
        public string SecondaryTitle { get => (string) GetValue(SecondaryTitleProperty); set => SetValue(SecondaryTitleProperty, value); }
        public DateTime PrimaryDate { get => (DateTime) GetValue(PrimaryDateProperty); set => SetValue(PrimaryDateProperty, value); }
        public DateTime SecondaryDate { get => (DateTime) GetValue(SecondaryDateProperty); set => SetValue(SecondaryDateProperty, value); }
        /// <summary>
        /// These are computed, not bindable, so bindings only see new text when RefreshProperties
        /// raises a change for them.
        /// </summary>
        public string InternalPrimaryDateText => GetDateAsText(PrimaryDate);
        public string InternalSecondaryDateText => GetDateAsText(SecondaryDate);
        
        public MutexAsyncCommand<PeriodLimit> SelectDateCommand { get; set; }
        public Command<PeriodLimit> ResetDateCommand { get; set; }

        public MinuteElementPeriodPicker()
		{
		    // The commands are assigned before InitializeComponent, so they already exist when the
		    // XAML is loaded.
		    SelectDateCommand = new MutexAsyncCommand<PeriodLimit>(SelectDateAsync);
		    ResetDateCommand = new Command<PeriodLimit>(ResetDate);
			InitializeComponent();
		}

        /// <summary>
        /// Called from the propertyChanged callbacks of PrimaryDate, SecondaryDate and DateMode.
        /// </summary>
        private void RefreshProperties()
        {
            OnPropertyChanged(nameof(InternalPrimaryDateText));
            OnPropertyChanged(nameof(InternalSecondaryDateText));
        }

	    private void ResetDate(PeriodLimit limit) => SetDate(ApplicationServices.NO_DATE_SELECTED, limit);
        
	    /// <summary>
	    /// The sentinel is never moved to a Monday, so clearing a limit in week mode keeps the
	    /// sentinel intact. Any PeriodLimit other than End writes PrimaryDate.
	    /// </summary>
	    private void SetDate(DateTime newDate, PeriodLimit periodLimit)
        {
            if (DateMode == CalendarDateMode.Week && newDate != ApplicationServices.NO_DATE_SELECTED)
            {
                newDate = DateTools.GetFirstDayOfWeek(newDate, DayOfWeek.Monday);
            }
            
            switch (periodLimit)
            {
                case PeriodLimit.End:
                    SecondaryDate = newDate;
                    break;
                case PeriodLimit.Start:
                default:
                    PrimaryDate = newDate;
                    break;
            }
        }
        /// <summary>
        /// Any value other than Start reads SecondaryDate.
        /// </summary>
        private DateTime GetDate(PeriodLimit periodLimit) => periodLimit == PeriodLimit.Start ? PrimaryDate : SecondaryDate;
        /// <summary>
        /// Turns the sentinel into null, so the calendar service gets no preselected date for that
        /// limit.
        /// </summary>
        private DateTime? GetNullableDate(PeriodLimit limit) => GetDate(limit) == ApplicationServices.NO_DATE_SELECTED ? (DateTime?)null : GetDate(limit);
        
        private async Task SelectDateAsync(PeriodLimit periodLimit)
        {
	        // The flag checked belongs to the opposite limit: picking Start looks at
	        // IsSecondaryDateEnabled, and picking End looks at IsPrimaryDateEnabled. When that
	        // flag is true, a range picker opens with both current dates; otherwise a single-date
	        // picker opens.
	        bool isPeriodEnabled = periodLimit == PeriodLimit.Start ? IsSecondaryDateEnabled :IsPrimaryDateEnabled;
	        if (isPeriodEnabled)
	        {
                var periodResult = await CalendarServices.PickPeriodAsync(DateMode, GetNullableDate(PeriodLimit.Start), GetNullableDate(PeriodLimit.End));
                // With both ends returned, start is written before end, and neither is checked
                // against the other.
                if (periodResult.Item1.HasValue && periodResult.Item2.HasValue)
                {
                    SetDate(periodResult.Item1.Value, PeriodLimit.Start);
                    SetDate(periodResult.Item2.Value, PeriodLimit.End);
                }
                else if (periodResult.Item1.HasValue)
                {
                    // Only one date came back, so it goes to the limit that was tapped. The other
                    // limit is cleared if it is set and now lies on the wrong side. Example: End
                    // is 10 March and Start is picked as 15 March; 15 > 10, so End becomes the
                    // sentinel.
                    var newDateValue = periodResult.Item1.Value;
                    SetDate(newDateValue, periodLimit);
                    if ((periodLimit == PeriodLimit.Start &&
                        !DateTime.Equals(GetDate(PeriodLimit.End), ApplicationServices.NO_DATE_SELECTED) &&
                        GetDate(PeriodLimit.Start) > GetDate(PeriodLimit.End)) ||
                        (periodLimit == PeriodLimit.End &&
                        !DateTime.Equals(GetDate(PeriodLimit.Start), ApplicationServices.NO_DATE_SELECTED) &&
                        GetDate(PeriodLimit.End) < GetDate(PeriodLimit.Start)))
                    {
                        SetDate(ApplicationServices.NO_DATE_SELECTED, periodLimit == PeriodLimit.Start ? PeriodLimit.End : PeriodLimit.Start);
                    }
                }
	        }
	        else
	        {
		        // A null result becomes the sentinel, which clears the tapped limit.
		        var dateResult = await CalendarServices.PickDateAsync(DateMode, GetNullableDate(periodLimit));
				SetDate(dateResult ?? ApplicationServices.NO_DATE_SELECTED, periodLimit);
	        }
        }

        /// <summary>
        /// A null or sentinel date shows Wording.Minutes.toDefine instead of a formatted date. Any
        /// other date is formatted according to the current DateMode.
        /// </summary>
        private string GetDateAsText(DateTime? date) => date.HasValue && date.Value != ApplicationServices.NO_DATE_SELECTED ? DateMode.GetStringFromDate(date.Value) : Wording.Minutes.toDefine;
    }
}
