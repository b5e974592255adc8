/*
 * Renders a month calendar as a six-by-seven grid of day buttons with a weekday header row and a
 * week-number column, overlaid in one AbsoluteLayout with a four-by-three grid of month buttons;
 * the header's arrows and title move between months or years and switch between the two grids.
 * Bindable properties such as StartDate, MinDate, StartDay and DisableAllDates lead to
 * ChangeCalendar, which reassigns every day button's date and state. Taps on days or week numbers
 * go through SelectDate into SetSelectedStartDate and SetSelectedEndDate. Those setters keep the
 * protected fields and the two-way SelectedStartDate/SelectedEndDate properties in step, then call
 * ChangeSelectedRange to repaint selection marks and range bands. The cells are built in
 * OnParentSet via CreateContent; until then the button lists are empty, so ChangeCalendar and
 * ChangeSelectedRange have no buttons to update.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BatMobile.Wording;
using Rg.Plugins.Popup.Extensions;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.Calendar
{
    public class CustomCalendar : ContentView
    {
        /// <summary>
        /// Optional lower bound: days before it are disabled, and in month mode months before its
        /// month are dimmed. A change made through a binding reaches the calendar only through
        /// OnMinDateChanged, because bindings bypass the CLR setter.
        /// </summary>
        public static readonly BindableProperty MinDateProperty =
            BindableProperty.Create("MinDate", typeof(DateTime?), typeof(CustomCalendar), null, BindingMode.OneWay,
                propertyChanged: OnMinDateChanged);

        /// <summary>
        /// The default is the first of the current month from DateTools.LocalTodayAtMidnightUtc,
        /// with Kind forced to Utc. As a static field initializer it is evaluated once, when the
        /// type is first used, so it is not recomputed later in the same process. Any day of a
        /// month gives the same grid, because CalendarStartDate walks back past the 1st.
        /// </summary>
        public static readonly BindableProperty StartDateProperty =
            BindableProperty.Create("StartDate", typeof(DateTime), typeof(CustomCalendar),
                DateTime.SpecifyKind(new DateTime(DateTools.LocalTodayAtMidnightUtc().Year, DateTools.LocalTodayAtMidnightUtc().Month, 1),
                DateTimeKind.Utc), BindingMode.OneWay,
                propertyChanged: OnStartDateChanged);

        /// <summary>
        /// First column of the grid; a change redraws dates and weekday headers through
        /// ChangeCalendar.
        /// </summary>
        public static readonly BindableProperty StartDayProperty =
            BindableProperty.Create("StartDay", typeof(DayOfWeek), typeof(CustomCalendar),
                DateTools.GetFirstDayOfWeek(withCulture: false), BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as CustomCalendar).ChangeCalendar());

        /// <summary>
        /// Week boundary used only for week-mode selection and the same-week test, separate from
        /// StartDay. It has no change callback, so a new value applies from the next selection
        /// onward.
        /// </summary>
        public static readonly BindableProperty SelectionStartDayProperty =
            BindableProperty.Create("SelectionStartDay", typeof(DayOfWeek), typeof(CustomCalendar),
                DateTools.GetFirstDayOfWeek(withCulture: false), BindingMode.OneWay);

        public static readonly BindableProperty DatesBackgroundColorProperty =
            BindableProperty.Create("DatesBackgroundColor", typeof(Color), typeof(CustomCalendar), Color.White);

        public static readonly BindableProperty DatesTextColorProperty =
            BindableProperty.Create("DatesTextColor", typeof(Color), typeof(CustomCalendar), Color.Black);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(double), typeof(CustomCalendar), 10d);

        public static readonly BindableProperty DatesFontAttributesProperty =
            BindableProperty.Create("DatesFontAttributes", typeof(FontAttributes), typeof(CustomCalendar), FontAttributes.None);

        /// <summary>
        /// When true, the callback redraws at once and every day button is disabled; week-number
        /// labels then get no tap handler either.
        /// </summary>
        public static readonly BindableProperty DisableAllDatesProperty =
            BindableProperty.Create("DisableAllDates", typeof(bool), typeof(CustomCalendar), false, BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as CustomCalendar).ChangeCalendar();
            });

        public static readonly BindableProperty DisabledTextColorProperty =
            BindableProperty.Create("DisabledTextColor", typeof(Color), typeof(CustomCalendar), Color.LightGray);

        /// <summary>
        /// Chooses which of the two overlaid grids is visible; the callback switches them through
        /// UpdateNavigationView.
        /// </summary>
        public static readonly BindableProperty NavigationModeProperty =
            BindableProperty.Create("NavigationMode", typeof(NavigationMode), typeof(CustomCalendar), NavigationMode.Calendar,
                propertyChanged: OnNavigationModeChanged);

        public static readonly BindableProperty DatesTextColorOutsideMonthProperty =
            BindableProperty.Create("DatesTextColorOutsideMonth", typeof(Color), typeof(CustomCalendar), Color.DarkGray);

        public static readonly BindableProperty CalendarSelectionTypeProperty =
            BindableProperty.Create("CalendarSelectionType", typeof(CalendarSelectionMode), typeof(CustomCalendar),
                CalendarSelectionMode.Unique, BindingMode.OneWay, propertyChanged: (b, o, n) =>
            {
                var calendar = b as CustomCalendar;

                if (calendar != null)
                {
                    // The end is read after the start setter has run, so in week mode it may
                    // already be the week end that call wrote.
                    calendar.SetSelectedStartDate(calendar.SelectedStartDate);
                    calendar.SetSelectedEndDate(calendar.SelectedEndDate);
                }
            });

        /// <summary>
        /// Switching between day and week granularity re-applies both current dates through the
        /// setters, so in week mode the start passes through DateTools.GetFirstDayOfWeek and the
        /// end through GetLastDayOfWeek for SelectionStartDay.
        /// </summary>
        public static readonly BindableProperty CalendarDateTypeProperty =
            BindableProperty.Create("CalendarDateType", typeof(CalendarDateMode), typeof(CustomCalendar),
                CalendarDateMode.Day, BindingMode.OneWay, propertyChanged: (b, o, n) =>
                {
                    var calendar = b as CustomCalendar;

                    if (calendar != null)
                    {
                        calendar.SetSelectedStartDate(calendar.SelectedStartDate);
                        calendar.SetSelectedEndDate(calendar.SelectedEndDate);
                    }
                });

        /// <summary>
        /// Two-way, so a view model can read and set the selection. The callback ignores null and
        /// any value equal to _selectedStartDate. The setters write that field before the property,
        /// so their own writes do not loop back into SetSelectedStartDate, while an outside value
        /// is normalized to the current mode.
        /// </summary>
        public static readonly BindableProperty SelectedStartDateProperty =
            BindableProperty.Create("SelectedStartDate", typeof(DateTime?), typeof(CustomCalendar), defaultValue: null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) =>
            {
                var calendar = b as CustomCalendar;

                if (calendar != null
                    && n is DateTime value
                    && value != calendar._selectedStartDate)
                {
                    calendar.SetSelectedStartDate(value);
                }
            });

        /// <summary>
        /// Unlike the start, this property has no callback, so an outside change is neither
        /// normalized nor repainted until ChangeCalendar or ChangeSelectedRange runs.
        /// </summary>
        public static readonly BindableProperty SelectedEndDateProperty =
            BindableProperty.Create("SelectedEndDate", typeof(DateTime?), typeof(CustomCalendar), null, BindingMode.TwoWay);

        /// <summary>
        /// The default is looked up in Application.Current.Resources when the type is initialized,
        /// so Application.Current must be set before the first CustomCalendar is used.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(CustomCalendar), Application.Current.Resources["AppColor"] as Color?);

        public static readonly BindableProperty SelectedTextColorProperty =
            BindableProperty.Create("SelectedTextColor", typeof(Color), typeof(CustomCalendar), Color.White);

        public static readonly BindableProperty SelectedFontAttributesProperty =
            BindableProperty.Create("SelectedFontAttributes", typeof(FontAttributes), typeof(CustomCalendar), FontAttributes.Bold);

        /// <summary>
        /// Colours the range bands behind day buttons and the border of the current month's button.
        /// Like SelectedBackgroundColor, it is read from resources when the type is initialized.
        /// </summary>
        public static readonly BindableProperty SelectedRangedColorProperty =
            BindableProperty.Create("SelectedRangedColor", typeof(Color), typeof(CustomCalendar), Application.Current.Resources["AppColorLum60"] as Color?);

        public static readonly BindableProperty WeekdaysTextColorProperty =
            BindableProperty.Create("WeekdaysTextColor", typeof(Color), typeof(CustomCalendar), Color.LightGray);

        /// <summary>
        /// Format passed to DateTime.ToString with the current culture for the weekday headers;
        /// "ddd" gives abbreviated day names.
        /// </summary>
        public static readonly BindableProperty WeekdaysFormatProperty =
            BindableProperty.Create("WeekdaysFormat", typeof(string), typeof(CustomCalendar), "ddd");

        private readonly StackLayout _mainView;
        private readonly AbsoluteLayout _contentView;
        private readonly Grid _monthsGrid;
        private Grid _calendarGrid;
        /// <summary>
        /// _selectedStartDate and _selectedEndDate mirror the last values the setters wrote. The
        /// SelectedStartDate callback compares against the start field to tell its own writes from
        /// outside ones, and SetSelectedEndDate compares against it to decide whether to swap.
        /// </summary>
        protected DateTime? _selectedStartDate;
        protected DateTime? _selectedEndDate;
        /// <summary>
        /// Parallel lists: index i of _buttonContainers holds the button at index i of
        /// _daysButtons, in row-major order over six rows of seven. ChangeSelectedRange relies on
        /// this pairing.
        /// </summary>
        private readonly List<AbsoluteLayout> _buttonContainers = new List<AbsoluteLayout>(42);
        private readonly List<CustomCalendarButton> _daysButtons = new List<CustomCalendarButton>(42);

        /// <summary>
        /// Holds one button per month, where index is month minus one, as
        /// UpdateMonthsButtonsAppearance expects.
        /// </summary>
        private readonly List<RoundedButton> _monthsButtons = new List<RoundedButton>(12);

        private readonly Color _monthButtonBorderColor = Color.FromHex("#F2F2F2");
        /// <summary>
        /// Year shown in month mode. The arrows move it independently of StartDate, and it is reset
        /// to StartDate.Year each time month mode is entered.
        /// </summary>
        private int _monthsNavigationYear = DateTools.LocalTodayAtMidnightUtc().Year;

        private readonly object selectedDatesLock = new object();
        /// <summary>
        /// _dayLabels are the weekday headers in grid row 0; _weekLabels are the week-number labels
        /// in column 0, one per grid row.
        /// </summary>
        private readonly List<Label> _dayLabels = new List<Label>(7);
        private readonly List<Label> _weekLabels = new List<Label>(5);

        /// <summary>
        /// Builds the header and both empty grids; the day and month cells are added later by
        /// CreateContent once a parent is set. StartDay and SelectionStartDay are assigned last:
        /// any callback they trigger reaches CheckBounds, which needs TitleLeftArrow to exist.
        /// </summary>
        public CustomCalendar()
        {
            LabelLeftArrow = new AwesomeLabel
            {
                FontSize = 20,
                Text = "\uf053",
                TextColor = (Color)Application.Current.Resources["LightBlackTextColor"],
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            TitleLeftArrow = new RoundedButton
            {
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromHex("#f4f4f4"),
                ClickedBackgroundColor = Color.White,
                Content = LabelLeftArrow,
                HeightRequest = 34,
                WidthRequest = 34,
                Radius = 6
            };

            LabelRightArrow = new AwesomeLabel
            {
                FontSize = 20,
                Text = "\uf054",
                TextColor = (Color)Application.Current.Resources["LightBlackTextColor"],
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            TitleRightArrow = new RoundedButton
            {
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromHex("#f4f4f4"),
                ClickedBackgroundColor = Color.White,
                Content = LabelRightArrow,
                HeightRequest = 34,
                WidthRequest = 34,
                Radius = 6
            };

            var monthTitle = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            // The title is bound to NavigationModeButtonLabel, a plain computed property, so the
            // code raises its change notification by hand whenever StartDate, the navigation year
            // or the mode changes.
            monthTitle.SetBinding(Label.TextProperty, new Binding("NavigationModeButtonLabel", source: this));
            // Tapping the title toggles between the day grid and the month grid.
            var monthSwitchButton = new ContentButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = monthTitle,
                Command = new Command(SwitchNavigationMode)
            };

            MonthNavigationLayout = new StackLayout
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 34,
                Children = { TitleLeftArrow, monthSwitchButton, TitleRightArrow }
            };

            _contentView = new AbsoluteLayout()
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // oneSizeCellLineDefinition is a ColumnDefinition and oneSizeCellColumnsDefinition a
            // RowDefinition; each instance is reused for every equal star column or star row.
            var oneSizeCellLineDefinition = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
            var oneSizeCellColumnsDefinition = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
            // Column 0 and row 0 are auto-sized for week numbers and weekday headers. The seven
            // star columns and six star rows hold 42 day cells, which covers any month even when
            // its 1st falls in the last column.
            _calendarGrid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 2,
                ColumnSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition{ Width = new GridLength(0, GridUnitType.Auto)},
                    oneSizeCellLineDefinition,
                    oneSizeCellLineDefinition,
                    oneSizeCellLineDefinition,
                    oneSizeCellLineDefinition,
                    oneSizeCellLineDefinition,
                    oneSizeCellLineDefinition,
                    oneSizeCellLineDefinition,
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition
                    {
                        Height = new GridLength(0, GridUnitType.Auto)
                    },
                    oneSizeCellColumnsDefinition,
                    oneSizeCellColumnsDefinition,
                    oneSizeCellColumnsDefinition,
                    oneSizeCellColumnsDefinition,
                    oneSizeCellColumnsDefinition,
                    oneSizeCellColumnsDefinition
                }
            };

            // Hidden at first; its four columns by three rows are filled in month order by
            // CreateMonthsNavigationContent.
            _monthsGrid = new Grid
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    oneSizeCellLineDefinition,
                    oneSizeCellLineDefinition,
                    oneSizeCellLineDefinition,
                    oneSizeCellLineDefinition
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    oneSizeCellColumnsDefinition,
                    oneSizeCellColumnsDefinition,
                    oneSizeCellColumnsDefinition
                }
            };


            // Both grids fill the same proportional rectangle, so only IsVisible decides which one
            // shows.
            _contentView.Children.Add(_calendarGrid, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            _contentView.Children.Add(_monthsGrid, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            _mainView = new StackLayout()
            {
                Padding = new Thickness(0),
                Orientation = StackOrientation.Vertical,
                Spacing = 15,
                Children = { MonthNavigationLayout, _contentView }
            };

            // The arrows move by one period, which is a month or a year depending on
            // NavigationMode.
            TitleLeftArrow.Tapped += LeftArrowClickedEvent;
            TitleRightArrow.Tapped += RightArrowClickedEvent;
            StartDay = DateTools.GetFirstDayOfWeek(false);
            SelectionStartDay = DateTools.GetFirstDayOfWeek(false);
        }

        public DateTime? MinDate
        {
            get => (DateTime?)GetValue(MinDateProperty);
            set
            {
                SetValue(MinDateProperty, value);
                // ChangeCalendar runs here even when the value is unchanged; the change callback
                // runs only on a real change.
                ChangeCalendar();
            }
        }

        private static void OnMinDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var calendar = bindable as CustomCalendar;

            calendar?.ChangeCalendar();
        }

        public DateTime StartDate
        {
            get => (DateTime)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }

        /// <summary>
        /// Refreshes the title text before redrawing the grid for the new month. CheckBounds, at
        /// the end of ChangeCalendar, updates the left arrow as well.
        /// </summary>
        private static void OnStartDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var calendar = bindable as CustomCalendar;

            if (calendar != null)
            {
                calendar.OnPropertyChanged("NavigationModeButtonLabel");
                calendar.ChangeCalendar();
            }
        }

        public DayOfWeek StartDay
        {
            get => (DayOfWeek)GetValue(StartDayProperty);
            set => SetValue(StartDayProperty, value);
        }

        public DayOfWeek SelectionStartDay
        {
            get => (DayOfWeek)GetValue(SelectionStartDayProperty);
            set => SetValue(SelectionStartDayProperty, value);
        }

        public Color DatesBackgroundColor
        {
            get => (Color)GetValue(DatesBackgroundColorProperty);
            set => SetValue(DatesBackgroundColorProperty, value);
        }

        public Color DatesTextColor
        {
            get => (Color)GetValue(DatesTextColorProperty);
            set => SetValue(DatesTextColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public FontAttributes DatesFontAttributes
        {
            get => (FontAttributes)GetValue(DatesFontAttributesProperty);
            set => SetValue(DatesFontAttributesProperty, value);
        }

        /// <summary>
        /// Steps back one day at a time until it has reached or passed the 1st of a month and
        /// stands on StartDay. Example with StartDay Monday: from 15 March 2024 it passes Friday 1
        /// March and stops on Monday 26 February 2024; from 1 March it reaches the same day. A 1st
        /// that is already a Monday is returned unchanged. Any time of day on the input is kept.
        /// </summary>
        public DateTime CalendarStartDate(DateTime date)
        {
            var calendarStartDate = date;
            bool isFirstDayReached = calendarStartDate.Day == 1;

            while (!isFirstDayReached || calendarStartDate.DayOfWeek != StartDay)
            {
                calendarStartDate = calendarStartDate.AddDays(-1);
                isFirstDayReached |= calendarStartDate.Day == 1;
            }

            return calendarStartDate;
        }

        /// <summary>
        /// Rebuilds all content each time Parent changes, so the grid is refilled with current
        /// property values.
        /// </summary>
        protected override void OnParentSet()
        {
            CreateContent();

            base.OnParentSet();
        }

        /// <summary>
        /// Clears every list and both grids first, so a second parent assignment does not duplicate
        /// cells. Order matters: the cells must exist before ChangeCalendar fills them, and Content
        /// is assigned last so the view appears already filled.
        /// </summary>
        protected void CreateContent()
        {
            _dayLabels.Clear();
            _weekLabels.Clear();
            _buttonContainers.Clear();
            _daysButtons.Clear();
            _monthsButtons.Clear();
            _calendarGrid.Children.Clear();
            _monthsGrid.Children.Clear();

            CreateCalendarContent();

            CreateMonthsNavigationContent();

            ChangeCalendar();

            Content = _mainView;
        }

        /// <summary>
        /// Builds 42 cells row by row in grid rows 1–6 and columns 1–7. Each cell is an
        /// AbsoluteLayout holding a left band, a right band and the day button. Colours and font
        /// size are copied into the new views here, so later changes to the selection, range or
        /// weekday colours or to FontSize reach them only when the content is rebuilt.
        /// </summary>
        protected void CreateCalendarContent()
        {
            for (int linePosition = 1; linePosition < 7; linePosition++)
            {
                for (int columnPosition = 1; columnPosition < 8; columnPosition++)
                {
                    var button = new CustomCalendarButton
                    {
                        CornerRadius = 6,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        SelectionBackgroundColor = SelectedBackgroundColor,
                        SelectionTextColor = SelectedTextColor
                    };

                    button.Clicked += DateClickedEvent;

                    _daysButtons.Add(button);
                    var container = new AbsoluteLayout()
                    {
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill
                    };

                    // The two bands must stay at child indexes 0 and 1, which ChangeSelectedRange
                    // reads. Each is anchored to one edge, 51% of the cell wide and 30 high, so
                    // together they span the cell behind the 32-by-32 button.
                    container.Children.Add(new BoxView() { BackgroundColor = SelectedRangedColor, IsVisible = false }, new Rectangle(0, 0.5, 0.51, 30), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
                    container.Children.Add(new BoxView() { BackgroundColor = SelectedRangedColor, IsVisible = false }, new Rectangle(1, 0.5, 0.51, 30), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
                    container.Children.Add(button, new Rectangle(0.5, 0.5, 32, 32), AbsoluteLayoutFlags.PositionProportional);
                    _buttonContainers.Add(container);
                    _calendarGrid.Children.Add(container, columnPosition, linePosition);
                }
            }

            // Weekday headers go in row 0, columns 1–7; ChangeCalendar sets their text.
            for (int columnPosition = 1; columnPosition < 8; columnPosition++)
            {
                _dayLabels.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = WeekdaysTextColor,
                    FontSize = this.FontSize
                });

                _calendarGrid.Children.Add(_dayLabels.Last(), columnPosition, 0);
            }

            // Six week-number labels go in column 0, rows 1–6, one per row of days.
            for (int columnPosition = 1; columnPosition < 7; columnPosition++)
            {
                _weekLabels.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = WeekdaysTextColor,
                    FontSize = this.FontSize,
                    Margin = new Thickness(0, 0, 2, 0)
                });

                _calendarGrid.Children.Add(_weekLabels.Last(), 0, columnPosition);
            }
        }

        /// <summary>
        /// Walks the 42 buttons from CalendarStartDate(StartDate), one day per button, and assigns
        /// each its date, its enabled or disabled state, its out-of-month flag and its selection
        /// mark. isMonthStarted turns on at the first 1st met and overMonth at the second, so days
        /// before the first and from the second onward are out of month. Example: a grid from 26
        /// February 2024 shows 26–29 February out of month, 1–31 March in month and 1–7 April out
        /// of month.
        /// </summary>
        protected void ChangeCalendar()
        {
            var calendarStartDate = CalendarStartDate(StartDate);
            var date = calendarStartDate.Date;

            bool isMonthStarted = false;
            bool overMonth = false;

            var firstOfWeekDay = DateTools.GetFirstDayOfWeek(date, StartDay);

            for (int i = 0; i < _daysButtons.Count; i++)
            {
                overMonth |= isMonthStarted && date.Day == 1;
                isMonthStarted |= date.Day == 1;

                // Weekday headers are rewritten on every call, so they follow a change of
                // StartDay.
                if (i < _dayLabels.Count)
                {
                    _dayLabels[i].Text = firstOfWeekDay.ToString(WeekdaysFormat, CultureInfo.CurrentCulture);
                }

                // Despite its name, isSelectable is true for a day that must be disabled: one
                // before MinDate, or any day when DisableAllDates is set. It compares full
                // DateTime values, so a MinDate of 10 March 09:00 also disables 10 March, whose
                // midnight is earlier.
                bool isSelectable = (MinDate != null && date < MinDate) || DisableAllDates;

                // At the first button of each row, the week number comes from the current
                // culture's calendar using the FirstFullWeek rule and StartDay, prefixed with
                // Minutes.weekLetter. Tap handlers are cleared first so repeated redraws do not
                // stack them, and one is added back only when the row's first day is enabled.
                if (i % 7 == 0)
                {
                    int index = i / 7;
                    // dateToSelect is declared inside the block, so each row's closure keeps its
                    // own date while date keeps advancing.
                    var dateToSelect = date.AddDays(0);
                    _weekLabels[index].Text = $"{Minutes.weekLetter}{CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFullWeek, StartDay)}";
                    _weekLabels[index].GestureRecognizers.Clear();

                    if (!isSelectable)
                    {
                        _weekLabels[index].GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(() => {
                                SelectDate(dateToSelect);
                            })
                        });
                    }
                }

                _daysButtons[i].Date = date;
                _daysButtons[i].IsOutOfMonth = !isMonthStarted || overMonth;

                if (isSelectable)
                {
                    SetButtonDisabled(_daysButtons[i]);
                }
                else
                {
                    SetButtonNormal(_daysButtons[i]);
                }

                // ChangeSelectedRange, called at the end, repeats this test for all buttons and
                // also sets the range bands.
                if (_daysButtons[i].Date == SelectedStartDate?.Date || _daysButtons[i].Date == SelectedEndDate?.Date)
                {
                    SetButtonSelected(_daysButtons[i]);
                }

                firstOfWeekDay = firstOfWeekDay.AddDays(1);
                date = date.AddDays(1);

                if (i != 0 && (i + 1) % _daysButtons.Count == 0)
                {
                    isMonthStarted = false;
                    overMonth = false;

                    date = CalendarStartDate(date);
                }
            }

            // Range bands and the left arrow are refreshed only after all dates are reassigned,
            // because both read the new button dates and StartDate.
            ChangeSelectedRange();
            CheckBounds();
        }

        /// <summary>
        /// In Unique mode every tap replaces the start. In Range mode a tap starts a new selection
        /// when there is no start or the previous selection is complete. Otherwise it sets the end,
        /// unless in day mode it repeats the start day or in week mode it falls in the start's
        /// week; then nothing changes. Example in day mode: taps on 5, 5 and 9 give start 5, no
        /// change, then end 9; a fourth tap on 2 starts over with start 2.
        /// </summary>
        protected void SelectDate(DateTime? date)
        {
            try
            {
                // Perform vibration
                HapticFeedback.Perform(HapticFeedbackType.Click);
            }
            catch
            {
                // Feature not supported on device
            }
            if (CalendarSelectionType == CalendarSelectionMode.Unique)
            {
                SetSelectedStartDate(date);
            }
            else
            {
                if (SelectedStartDate == null || IsSelectionCompleted())
                {
                    // The end is cleared before the start is set, so SetSelectedStartDate sees an
                    // incomplete selection and, in week mode, fills the end from the new start's
                    // week.
                    SetSelectedEndDate(null);
                    SetSelectedStartDate(date);
                }
                else if (CalendarDateType == CalendarDateMode.Day && date != SelectedStartDate
                  || CalendarDateType == CalendarDateMode.Week && !AreDatesSameWeek(date, SelectedStartDate))
                {
                    SetSelectedEndDate(date);
                }
            }
        }

        /// <summary>
        /// The sender must be a CustomCalendarButton; this handler is attached only to day buttons.
        /// </summary>
        protected void DateClickedEvent(object s, EventArgs a)
        {
            SelectDate((s as CustomCalendarButton).Date);
        }

        public bool DisableAllDates
        {
            get => (bool)GetValue(DisableAllDatesProperty);
            set => SetValue(DisableAllDatesProperty, value);
        }

        public Color DisabledTextColor
        {
            get => (Color)GetValue(DisabledTextColorProperty);
            set => SetValue(DisabledTextColorProperty, value);
        }

        /// <summary>
        /// Clears the selection mark as well, so ResetButton can later restore a disabled day
        /// without it.
        /// </summary>
        protected void SetButtonDisabled(CustomCalendarButton button)
        {
            button.IsEnabled = false;
            button.IsSelected = false;
        }

        public StackLayout MonthNavigationLayout { get; protected set; }

        public ContentButton TitleLeftArrow { get; protected set; }
        public AwesomeLabel LabelLeftArrow { get; protected set; }

        public ContentButton TitleRightArrow { get; protected set; }
        public AwesomeLabel LabelRightArrow { get; protected set; }
        protected void RightArrowClickedEvent(object s, EventArgs a)
        {
            AddPeriod(1);
        }

        protected void LeftArrowClickedEvent(object s, EventArgs a)
        {
            AddPeriod(-1);
        }

        /// <summary>
        /// Gives StartDate's month name and year in day mode, e.g. "March 2024" with an English
        /// culture, and only the navigation year in month mode.
        /// </summary>
        public string NavigationModeButtonLabel => NavigationMode == NavigationMode.Calendar ? StartDate.Date.ToString("MMMM yyyy") : _monthsNavigationYear.ToString();

        public NavigationMode NavigationMode
        {
            get => (NavigationMode)GetValue(NavigationModeProperty);
            set => SetValue(NavigationModeProperty, value);
        }

        private static void OnNavigationModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var calendar = bindable as CustomCalendar;

            calendar?.UpdateNavigationView();
        }

        /// <summary>
        /// In month mode only the navigation year moves; StartDate stays put until a month button
        /// is tapped.
        /// </summary>
        private void AddPeriod(int delta)
        {
            switch (NavigationMode)
            {
                case NavigationMode.Calendar:
                    AddMonth(delta);
                    break;
                case NavigationMode.Months:
                    _monthsNavigationYear += delta;
                    OnPropertyChanged("NavigationModeButtonLabel");
                    UpdateMonthsButtonsAppearance();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Requires the twelve buttons from CreateMonthsNavigationContent, indexed by month minus
        /// one. The current month's button gets SelectedRangedColor as its border. Months whose 1st
        /// is earlier than DateTools.GetFirstDayOfMonth(MinDate) are dimmed to 0.4 opacity and
        /// disabled.
        /// </summary>
        private void UpdateMonthsButtonsAppearance()
        {
            var todayDateTime = DateTools.LocalTodayAtMidnightUtc();
            for (int monthIndex = 1; monthIndex <= 12; monthIndex++)
            {
                var monthButton = _monthsButtons[monthIndex - 1];
                DateTime date = new DateTime(_monthsNavigationYear, monthIndex, 1);

                monthButton.BorderColor = (date.Year == todayDateTime.Year && date.Month == todayDateTime.Month) ? SelectedRangedColor : _monthButtonBorderColor;

                if (MinDate != null && DateTools.GetFirstDayOfMonth(MinDate.Value) > date)
                {
                    monthButton.Opacity = 0.4;
                    monthButton.IsEnabled = false;
                }
                else
                {
                    monthButton.Opacity = 1;
                    monthButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Only flips the mode; the NavigationMode callback then switches the visible grid.
        /// </summary>
        private void SwitchNavigationMode()
        {
            NavigationMode = NavigationMode == NavigationMode.Calendar ? NavigationMode.Months : NavigationMode.Calendar;
        }

        /// <summary>
        /// Entering month mode resets the navigation year to StartDate's year, so the month grid
        /// opens on the year being shown. CheckBounds then re-evaluates the left arrow, which is
        /// always enabled in month mode, and the title is refreshed for the new mode.
        /// </summary>
        private void UpdateNavigationView()
        {
            switch (NavigationMode)
            {
                case NavigationMode.Calendar:
                    _monthsGrid.IsVisible = false;
                    _calendarGrid.IsVisible = true;
                    break;
                case NavigationMode.Months:
                    _monthsNavigationYear = StartDate.Year;
                    UpdateMonthsButtonsAppearance();
                    _monthsGrid.IsVisible = true;
                    _calendarGrid.IsVisible = false;
                    break;
                default:
                    break;
            }

            CheckBounds();
            OnPropertyChanged("NavigationModeButtonLabel");
        }

        /// <summary>
        /// Jumps the day grid to the 1st of the chosen month in the navigation year and returns to
        /// day mode; the StartDate callback redraws the grid and the title.
        /// </summary>
        private void SelectMonth(int monthIndex)
        {
            StartDate = new DateTime(_monthsNavigationYear, monthIndex, 1);
            SwitchNavigationMode();
        }

        /// <summary>
        /// Only the left arrow is ever restricted. In day mode with a MinDate, it is enabled only
        /// while StartDate is later than the month start DateTools gives for MinDate. When disabled
        /// it is fully transparent rather than dimmed.
        /// </summary>
        private void CheckBounds()
        {
            if (MinDate == null || NavigationMode == NavigationMode.Months)
            {
                TitleLeftArrow.IsEnabled = true;
                TitleLeftArrow.Opacity = 1;

                return;
            }

            var dt = DateTools.GetFirstDayOfMonth(MinDate.Value);

            TitleLeftArrow.IsEnabled = dt < StartDate;

            TitleLeftArrow.Opacity = TitleLeftArrow.IsEnabled ? 1 : 0;
        }

        private void CreateMonthsNavigationContent()
        {
            for (int line = 0; line < 3; line++)
            {
                for (int column = 0; column < 4; column++)
                {
                    int monthIndex = column + line * 4 + 1;
                    var date = new DateTime(StartDate.Year, monthIndex, 1);
                    var button =  new RoundedButton
                    {
                        VerticalOptions = LayoutOptions.Fill,
                        HorizontalOptions = LayoutOptions.Fill,
                        Content = new Label
                        {
                            Text = date.ToString("MMMM"),
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.Fill,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center
                        },
                        Command = new Command(() => SelectMonth(monthIndex)),
                        BorderColor = _monthButtonBorderColor,
                        Radius = 5
                    };
                    _monthsGrid.Children.Add(button, column, line);
                    _monthsButtons.Add(button);
                }
            }
        }

        /// <summary>
        /// AddMonths clamps to the last day of the target month, e.g. 31 January 2024 plus one
        /// gives 29 February. CalendarStartDate builds the same grid from any day of a month, so
        /// the shown month is still right.
        /// </summary>
        public void AddMonth(int toAdd)
        {
            StartDate = StartDate.AddMonths(toAdd);
        }

        public Color DatesTextColorOutsideMonth
        {
            get => (Color)GetValue(DatesTextColorOutsideMonthProperty);
            set => SetValue(DatesTextColorOutsideMonthProperty, value);
        }

        public CalendarSelectionMode CalendarSelectionType
        {
            get => (CalendarSelectionMode)GetValue(CalendarSelectionTypeProperty);
            set => SetValue(CalendarSelectionTypeProperty, value);
        }

        public CalendarDateMode CalendarDateType
        {
            get => (CalendarDateMode)GetValue(CalendarDateTypeProperty);
            set => SetValue(CalendarDateTypeProperty, value);
        }

        public DateTime? SelectedStartDate
        {
            get => (DateTime?)GetValue(SelectedStartDateProperty);
            set => SetValue(SelectedStartDateProperty, value);
        }

        public DateTime? SelectedEndDate
        {
            get => (DateTime?)GetValue(SelectedEndDateProperty);
            set => SetValue(SelectedEndDateProperty, value);
        }

        /// <summary>
        /// Writes the field before the bindable property, so the SelectedStartDate callback sees a
        /// value equal to _selectedStartDate and does not call SetSelectedStartDate again.
        /// </summary>
        protected void SetSelectedStartDateValue(DateTime? value)
        {
            _selectedStartDate = value;
            SelectedStartDate = value;
        }

        /// <summary>
        /// The end is kept in step the same way, though SelectedEndDate has no callback to guard.
        /// </summary>
        protected void SetSelectedEndDateValue(DateTime? value)
        {
            _selectedEndDate = value;
            SelectedEndDate = value;
        }

        /// <summary>
        /// In week mode the start moves to the week's first day for SelectionStartDay. While the
        /// selection was not yet complete, the end is set to that week's last day, so a single week
        /// shows as a range. isSelectionCompleted is taken before the start changes. A null clears
        /// only the start and leaves the end as it is.
        /// </summary>
        protected void SetSelectedStartDate(DateTime? selectedDate)
        {
            if (selectedDate.HasValue)
            {
                bool isSelectionCompleted = IsSelectionCompleted();

                SetSelectedStartDateValue(CalendarDateType == CalendarDateMode.Day ? selectedDate : DateTools.GetFirstDayOfWeek(selectedDate.Value, SelectionStartDay));

                if (CalendarDateType == CalendarDateMode.Week && !isSelectionCompleted)
                {
                    SetSelectedEndDateValue(DateTools.GetLastDayOfWeek(selectedDate.Value, SelectionStartDay));
                }
            }
            else
            {
                SetSelectedStartDateValue(default(DateTime?));
            }

            ChangeSelectedRange();
        }

        /// <summary>
        /// Keeps the start no later than the end. If the new end, widened to its week's last day in
        /// week mode, is earlier than the current start, the two swap and the old start becomes the
        /// end. Example in day mode: with start 10 March, a tap on 5 March gives start 5 and end
        /// 10. With no start, the lifted comparison with null is false, so the value is stored as
        /// the end directly.
        /// </summary>
        protected void SetSelectedEndDate(DateTime? selectedDate)
        {
            if (selectedDate.HasValue)
            {
                var locSelectedDate = CalendarDateType == CalendarDateMode.Day ? selectedDate.Value : DateTools.GetLastDayOfWeek(selectedDate.Value, SelectionStartDay);

                if (locSelectedDate < _selectedStartDate)
                {
                    SetSelectedEndDateValue(CalendarDateType == CalendarDateMode.Day ? _selectedStartDate : DateTools.GetLastDayOfWeek(_selectedStartDate.Value, SelectionStartDay));
                    SetSelectedStartDateValue(CalendarDateType == CalendarDateMode.Day ? locSelectedDate : DateTools.GetFirstDayOfWeek(locSelectedDate, SelectionStartDay));
                }
                else
                {
                    SetSelectedEndDateValue(locSelectedDate);
                }
            }
            else
            {
                SetSelectedEndDateValue(default(DateTime?));
            }

            ChangeSelectedRange();
        }

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }

        public Color SelectedTextColor
        {
            get => (Color)GetValue(SelectedTextColorProperty);
            set => SetValue(SelectedTextColorProperty, value);
        }

        public FontAttributes SelectedFontAttributes
        {
            get => (FontAttributes)GetValue(SelectedFontAttributesProperty);
            set => SetValue(SelectedFontAttributesProperty, value);
        }

        public Color SelectedRangedColor
        {
            get => (Color)GetValue(SelectedRangedColorProperty);
            set => SetValue(SelectedRangedColorProperty, value);
        }

        protected void SetButtonSelected(CustomCalendarButton button)
        {
            button.IsSelected = true;
        }

        /// <summary>
        /// Re-enables the button and flags it as today when its date equals DateTime.Today.
        /// DateTime equality ignores Kind, so grid dates that carry Utc Kind from the default
        /// StartDate still match.
        /// </summary>
        protected void SetButtonNormal(CustomCalendarButton button)
        {
            button.IsSelected = false;
            button.IsEnabled = true;
            button.IsToday = button.Date == DateTime.Today;
        }

        /// <summary>
        /// Marks buttons equal to either selected date and resets the rest through ResetButton. In
        /// range mode or week mode it also shows the bands: the left one for days after the start
        /// up to the end, the right one for days from the start until before the end. Example:
        /// start 5 and end 8 give day 5 only a right band, days 6 and 7 both, and day 8 only a left
        /// band, so the bands join into one strip. With no end, both stay hidden.
        /// </summary>
        protected void ChangeSelectedRange()
        {
            lock (selectedDatesLock)
            {
                for (int i = 0; i < _daysButtons.Count; i++)
                {
                    var button = _daysButtons[i];

                    if (button.Date == SelectedStartDate?.Date || button.Date == SelectedEndDate?.Date)
                    {
                        button.IsSelected = true;
                    }
                    else
                    {
                        ResetButton(button);
                    }

                    if (CalendarSelectionType == CalendarSelectionMode.Range || CalendarDateType == CalendarDateMode.Week)
                    {
                        var buttonContainer = _buttonContainers[i];
                        var leftLine = buttonContainer.Children[0];
                        leftLine.IsVisible = SelectedEndDate != null && button.Date <= SelectedEndDate && button.Date > SelectedStartDate;

                        var rightLine = buttonContainer.Children[1];
                        rightLine.IsVisible = SelectedEndDate != null && button.Date >= SelectedStartDate && button.Date < SelectedEndDate;
                    }
                }
            }
        }

        /// <summary>
        /// Relies on the IsEnabled value set by the latest ChangeCalendar, so a disabled day stays
        /// disabled when its selection mark is removed.
        /// </summary>
        protected void ResetButton(CustomCalendarButton b)
        {
            if (b.IsEnabled)
            {
                SetButtonNormal(b);
            }
            else
            {
                SetButtonDisabled(b);
            }
        }

        /// <summary>
        /// Secondary means a first date is chosen and the end is still awaited.
        /// </summary>
        protected CalendarSelectionStep GetCalendarSelectionStep() => (SelectedStartDate != null || SelectedEndDate != null) && !IsSelectionCompleted() ? CalendarSelectionStep.Secondary : CalendarSelectionStep.Primary;

        /// <summary>
        /// Only range mode can complete. In week mode the start setter already fills the end from
        /// the start's week, so completion also needs the end in a different week; in day mode it
        /// is enough that both dates are set.
        /// </summary>
        protected bool IsSelectionCompleted() => CalendarSelectionType == CalendarSelectionMode.Range
            && SelectedStartDate != null
            && SelectedEndDate != null
            && (CalendarDateType == CalendarDateMode.Week ? !AreDatesSameWeek(SelectedStartDate, SelectedEndDate) : true);

        /// <summary>
        /// False when either date is null; otherwise compares the week starts DateTools gives for
        /// SelectionStartDay.
        /// </summary>
        protected bool AreDatesSameWeek(DateTime? date1, DateTime? date2) => date1.HasValue
            && date2.HasValue
            && DateTools.GetFirstDayOfWeek(date1.Value, SelectionStartDay) == DateTools.GetFirstDayOfWeek(date2.Value, SelectionStartDay);

        public Color WeekdaysTextColor
        {
            get => (Color)GetValue(WeekdaysTextColorProperty);
            set => SetValue(WeekdaysTextColorProperty, value);
        }

        public string WeekdaysFormat
        {
            get => GetValue(WeekdaysFormatProperty) as string;
            set => SetValue(WeekdaysFormatProperty, value);
        }
    }
}
