/*
 * Draws an interactive Gantt chart on a SkiaSharp canvas (the canvasView element) inside a
 * Xamarin.Forms ContentView. When ItemsSource changes, the tree is flattened depth-first into
 * _items and _startDate is set to five days before the reference date. Each paint clears the
 * hit-test dictionaries and draws in a fixed order: the columns, which also fill the visible
 * month/week/year lists, then the dates header, the item bars, the tasks column and the toggle.
 * The touch handler reads the rectangles and row positions recorded by the last paint. Panning
 * moves _canvasOffsetX/_canvasOffsetY and pinching changes _columnWidth, which switches
 * DatesGranularity. A tap toggles the tasks column, folds a group, or runs or navigates to an
 * item.
 */
using PublicHoliday;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.XForms.SDK.Wordings;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace SolbeRia.XForms.SDK.Controls.Gantt
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GanttDiagram : ContentView
    {
        /// <summary>
        /// Date mapped to day index 0 of the horizontal axis. It stays null until ComputeStartDate
        /// runs with a loaded item list, and the paint handler draws nothing while it is null.
        /// </summary>
        private DateTime? _startDate;
        /// <summary>
        /// Number of day columns from the first partially scrolled column to the right edge.
        /// DrawColumns computes it and DrawDays reuses it in the same paint.
        /// </summary>
        private double _visibleColumnsCount;
        /// <summary>
        /// X position of column index 0 in the current paint: the tasks column width plus the
        /// leftover of the horizontal offset after whole columns are removed.
        /// </summary>
        private float _relativeOffsetX;
        /// <summary>
        /// Set only while RefreshDatesGranularity assigns DatesGranularity, so the property
        /// callback keeps the pinched width instead of snapping to a preset width.
        /// </summary>
        private bool _columnwWidthChangedManually;
        /// <summary>
        /// Leftover of the vertical offset after whole rows are removed; every row's top is shifted
        /// by it.
        /// </summary>
        private float _relativeOffsetY;
        private int _firstVisibleRowIndex;
        /// <summary>
        /// Inclusive index of the last row drawn. It is a double because it comes from
        /// Math.Ceiling, and it is -1 when there are no items.
        /// </summary>
        private double _lastVisibleRowIndex;
        private readonly SKTypeface _fontAwesomeLightTypeface;
        /// <summary>
        /// Hit and draw rectangle of the button that shows or hides the tasks column. An empty
        /// rectangle means it has not been placed yet.
        /// </summary>
        private SKRect _tasksColumnVisibilityTogglePosition;
        /// <summary>
        /// Canvas height the toggle rectangle was computed for. The paint handler compares it with
        /// the current height to detect resizes.
        /// </summary>
        private float _canvasHeightForToogleLocation;
        /// <summary>
        /// Horizontal scroll in pixels, added to every date's x position. It has no bounds, so any
        /// date range can be scrolled to.
        /// </summary>
        private float _canvasOffsetX;
        /// <summary>
        /// Vertical scroll in pixels. MoveOffsetY keeps it between -maxOverflow and 0, so content
        /// never moves below the header.
        /// </summary>
        private float _canvasOffsetY;
        /// <summary>
        /// Width currently taken by the tasks column, either 0 or _tasksColumnWidth.
        /// _showTasksColumn is derived from it, and every date x position adds it.
        /// </summary>
        private float _currentTasksColumnWidth;
        /// <summary>
        /// Rows in display order: open groups' children follow their parent, and nodes whose
        /// CanShow is false are left out. Row index equals list index.
        /// </summary>
        private List<INode<GanttItemViewModel>> _items;
        /// <summary>
        /// Kept in a field so the exact same Handler delegate that was added to a tree can later be
        /// removed from it.
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _onSourceCollectionChangedHandler;


        #region controloruuuuu volcaaan

        /// <summary>
        /// Builds the collection-changed handler, the font, the paints and the focus command before
        /// InitializeComponent, so they all exist once XAML creates canvasView and applies
        /// bindings.
        /// </summary>
        public GanttDiagram()
        {
            _onSourceCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(OnItemsSourceCollectionChanged);
            // Field initializers have already run, but _currentTasksColumnWidth is still 0 here,
            // so _showTasksColumn is false. The column therefore starts hidden until the toggle is
            // tapped.
            _currentTasksColumnWidth = (_showTasksColumn) ? _tasksColumnWidth : 0;


            // font awesome 
            var assembly = typeof(GanttDiagram).GetTypeInfo().Assembly;
            // Loads the embedded font resource once per control. GetFontAwesomeTypeface returns
            // this same instance.
            _fontAwesomeLightTypeface = SKTypeface.FromStream(assembly.GetManifestResourceStream("SolbeRia.XForms.SDK.Resources.fa-light-300.ttf"));
            // Called after the typeface is loaded; it passes this control to
            // FontAwesomeSKPaint.RefreshInstances.
            RefreshFontAwesomePaints();

            // Centers on ReferenceDate, unless it equals the DefaultNoReferenceDate sentinel; in
            // that case it falls back to the current time.
            FocusTodayCommand = new Command(() =>
            {
                var dateToFocus = (ReferenceDate != DefaultNoReferenceDate) ? ReferenceDate : DateTime.Now;
                MoveToDate(dateToFocus);
            });

            InitializeComponent();
        }

        #endregion


        #region Bondable properties
        /// <summary>
        /// Header layout and grid density: day, week or month columns. A pinch zoom sets it
        /// automatically through RefreshDatesGranularity.
        /// </summary>
        public DatesGranularity DatesGranularity
        {
            get => (DatesGranularity)GetValue(DatesGranularityProperty);
            set => SetValue(DatesGranularityProperty, value);
        }

        /// <summary>
        /// Two-way binding, so a zoom-driven change flows back to the bound source. The default is
        /// Days.
        /// </summary>
        public static readonly BindableProperty DatesGranularityProperty = BindableProperty.Create("DatesGranularity", typeof(DatesGranularity), typeof(GanttDiagram), DatesGranularity.Days, BindingMode.TwoWay, null, OnDatesGranularityChanged, null, null);

        /// <summary>
        /// A change made from outside snaps the column width to that granularity's preset. Changes
        /// coming from a pinch are skipped thanks to _columnwWidthChangedManually.
        /// </summary>
        private static void OnDatesGranularityChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is GanttDiagram diagram)
            {
                if (!diagram._columnwWidthChangedManually)
                {
                    diagram.RefreshColumnWidth();
                }
            }
        }

        /// <summary>
        /// Maps granularity to a preset width: Days uses the default width, Weeks the weeks
        /// threshold, Months the months threshold. Each preset puts the width back at the boundary
        /// RefreshDatesGranularity uses, so the two methods agree.
        /// </summary>
        private void RefreshColumnWidth()
        {
            switch (DatesGranularity)
            {
                case DatesGranularity.Days:
                    _columnWidth = _defaultColumnWidth;
                    break;
                case DatesGranularity.Weeks:
                    _columnWidth = _weeksWidthThreshold;
                    break;
                case DatesGranularity.Months:
                    _columnWidth = _monthsWidthThreshold;
                    break;
                default:
                    break;
            }
            RefreshCanvas();
        }

        /// <summary>
        /// Picks granularity from the current width: below the months threshold gives Months, below
        /// the weeks threshold gives Weeks, otherwise Days. For example, a width of 10 scaled units
        /// lies between 3.6 and 14 and gives Weeks.
        /// </summary>
        private void RefreshDatesGranularity()
        {
            _columnwWidthChangedManually = true;
            if (_columnWidth < _monthsWidthThreshold)
            {
                DatesGranularity = DatesGranularity.Months;
            }
            else if (_columnWidth < _weeksWidthThreshold)
            {
                DatesGranularity = DatesGranularity.Weeks;
            }
            else
            {
                DatesGranularity = DatesGranularity.Days;
            }
            // Reset right after the assignment. The property callback runs synchronously inside
            // the setter, so only that one callback sees the flag.
            _columnwWidthChangedManually = false;
        }

        /// <summary>
        /// Sentinel compared with ReferenceDate. When they are equal, there is no reference date,
        /// and the focus command and ComputeStartDate use DateTime.Now instead. The default is
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DefaultNoReferenceDate
        {
            get => (DateTime)GetValue(DefaultNoReferenceDateProperty);
            set => SetValue(DefaultNoReferenceDateProperty, value);
        }

        /// <summary>
        /// Date shown with reference lines and a tinted column, and used for late checks. It has no
        /// change callback, so a new value appears at the next repaint.
        /// </summary>
        public DateTime ReferenceDate
        {
            get => (DateTime)GetValue(ReferenceDateProperty);
            set => SetValue(ReferenceDateProperty, value);
        }

        public Color AccentColor
        {
            get => (Color)GetValue(AccentColorProperty);
            set => SetValue(AccentColorProperty, value);
        }

        public ITree<GanttItemViewModel> ItemsSource
        {
            get => (ITree<GanttItemViewModel>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Decides which days count as working days, through WeekModeExtensions.IsWorkDay together
        /// with the holiday checker. Non-working days are shaded in Days mode.
        /// </summary>
        public WeekMode WeekMode
        {
            get => (WeekMode)GetValue(WeekModeProperty);
            set => SetValue(WeekModeProperty, value);
        }

        /// <summary>
        /// Sets where week boundaries fall and the numbering rule used for week labels. It has no
        /// change callback.
        /// </summary>
        public DayOfWeek FirstDayOfWeek
        {
            get => (DayOfWeek)GetValue(FirstDayOfWeekProperty);
            set => SetValue(FirstDayOfWeekProperty, value);
        }

        /// <summary>
        /// Bindable command for a "focus today" button. It is assigned in the constructor.
        /// </summary>
        public Command FocusTodayCommand { get; set; }

        /// <summary>
        /// One-way binding. The change callback swaps the collection subscription and rebuilds the
        /// diagram.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(ITree<GanttItemViewModel>), typeof(GanttDiagram), null, BindingMode.OneWay, null, OnItemsSourceChanged);

        public static readonly BindableProperty WeekModeProperty = BindableProperty.Create("WeekMode", typeof(WeekMode), typeof(GanttDiagram), WeekMode.Worked, BindingMode.OneWay, null, OnWeekModeChanged);

        public static readonly BindableProperty FirstDayOfWeekProperty = BindableProperty.Create("FirstDayOfWeek", typeof(DayOfWeek), typeof(GanttDiagram), DateTools.GetFirstDayOfWeek());

        public static readonly BindableProperty AccentColorProperty = BindableProperty.Create("AccentColor", typeof(Color), typeof(GanttDiagram), Color.CadetBlue, BindingMode.OneWay, null, OnAccentColorChanged);

        /// <summary>
        /// The default is computed once, when the type initializes, from
        /// DateTools.LocalTodayAtMidnightUtc.
        /// </summary>
        public static readonly BindableProperty ReferenceDateProperty = BindableProperty.Create("ReferenceDate", typeof(DateTime), typeof(GanttDiagram), DateTools.LocalTodayAtMidnightUtc());

        public static readonly BindableProperty DefaultNoReferenceDateProperty = BindableProperty.Create("DefaultNoReferenceDate", typeof(DateTime), typeof(GanttDiagram), DateTime.MinValue);

        /// <summary>
        /// Accent-dependent paints are refreshed before the repaint is queued, so the next paint
        /// uses the new color.
        /// </summary>
        private static void OnAccentColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is GanttDiagram g)
            {
                g.RefreshAccentColorDependantPaints();
                g.RefreshCanvas();
            }
        }

        private static void OnWeekModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is GanttDiagram gantt)
            {
                gantt.RefreshCanvas();
            }
        }

        /// <summary>
        /// Number of fingers currently down, one dictionary entry per touch id.
        /// </summary>
        private int _touchesCount { get => _touches.Count; }

        /// <summary>
        /// Only a concrete Tree&lt;GanttItemViewModel&gt; gets the collection subscription and an
        /// immediate full refresh. The old tree is unsubscribed with the same delegate instance, so
        /// it stops triggering rebuilds.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is GanttDiagram gantt)
            {
                if (newValue is Tree<GanttItemViewModel> newTree)
                {
                    newTree.CollectionChanged += gantt._onSourceCollectionChangedHandler.Handler;
                    gantt.RefreshFullDiagram();
                }

                if (oldValue is Tree<GanttItemViewModel> oldTree)
                {
                    oldTree.CollectionChanged -= gantt._onSourceCollectionChangedHandler.Handler;
                }
            }
        }

        /// <summary>
        /// Any change in the tree, whatever its kind, rebuilds the rows, recomputes the start date
        /// and repaints.
        /// </summary>
        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshFullDiagram();
        }
        #endregion

        #region touch methods

        /// <summary>
        /// Shifts the offset by the column width in the opposite direction to the width change.
        /// Since date x = days × columnWidth + offset + tasks width, the chart stays still on
        /// screen and the column covers or uncovers it. Example: showing adds W to the width and
        /// subtracts W from the offset.
        /// </summary>
        private void SwitchTasksColumnVisibility()
        {
            var switchRelativeOffset = _showTasksColumn ? _tasksColumnWidth : -_tasksColumnWidth;
            MoveOffsetX(switchRelativeOffset);
            _currentTasksColumnWidth = (_showTasksColumn) ? 0 : _tasksColumnWidth;
            // The toggle sits just right of the tasks column, so it must move whenever the column
            // width changes.
            SetTasksColumnVisibilityTogglePosition();
        }

        private void SetTasksColumnVisibilityTogglePosition()
        {
            // Square of side _toggleDimension, placed _toggleMargins right of the tasks column and
            // _toggleMargins above the canvas bottom.
            _tasksColumnVisibilityTogglePosition = SKRect.Create(_currentTasksColumnWidth + _toggleMargins, canvasView.CanvasSize.Height - _toggleDimension - _toggleMargins, _toggleDimension, _toggleDimension);
            _canvasHeightForToogleLocation = canvasView.CanvasSize.Height;
        }

        /// <summary>
        /// Order matters: ComputeStartDate only sets a date once _items is non-null, and the
        /// repaint needs both.
        /// </summary>
        private void RefreshFullDiagram()
        {
            RefreshItems();
            ComputeStartDate();
            RefreshCanvas();
        }

        /// <summary>
        /// Cached label lines are dropped, because rows or their wrap widths may have changed.
        /// </summary>
        private void RefreshItems()
        {
            _ganttItemLabelLines.Clear();
            _items = GetItems();
        }

        private List<INode<GanttItemViewModel>> GetItems()
        {
            var items = new List<INode<GanttItemViewModel>>();

            CompleteItemsWithTree(items, ItemsSource, 1);

            return items;
        }

        /// <summary>
        /// Walks the tree depth-first and appends each node before its children, giving top-level
        /// nodes DepthLevel 1. Children of open subtrees are processed before their parent's dates
        /// and progression are aggregated, so nested group values are up to date. For a closed node
        /// the recursion is skipped, and only its direct children's current values feed the
        /// aggregate.
        /// </summary>
        private void CompleteItemsWithTree(List<INode<GanttItemViewModel>> list, ITree<GanttItemViewModel> tree, int level)
        {
            foreach (var node in tree.OfType<INode<GanttItemViewModel>>())
            {
                node.Data.DepthLevel = level;
                list.Add(node);
                if (node is ITree<GanttItemViewModel> treeNode)
                {
                    // level is raised only while this subtree is visited, and lowered again below,
                    // so siblings keep the same depth.
                    level++;

                    if (treeNode.IsOpen)
                    {
                        CompleteItemsWithTree(list, treeNode, level);
                    }

                    if (treeNode.Any())
                    {
                        var nodeChildren = treeNode.OfType<INode<GanttItemViewModel>>().ToList();
                        // Group span: the earliest non-null MinDate and the latest non-null
                        // MaxDate of its direct children. Min and Max over nullable values return
                        // null when no child has a date.
                        treeNode.Data.StartDate = nodeChildren.Select(child => child.Data.MinDate).Where(date => date.HasValue).Min();
                        treeNode.Data.EndDate = nodeChildren.Select(child => child.Data.MaxDate).Where(date => date.HasValue).Max();
                        // Average progression, cut to an int. For example, children at 33 and 50
                        // average 41.5, which becomes 41.
                        treeNode.Data.Progression = (int)(nodeChildren.Average(child => child.Data.Progression));
                    }
                    level--;
                }

                // The check runs after recursion and aggregation, so a hidden group still gets its
                // dates and progression computed.
                if (!node.Data.CanShow)
                {
                    list.Remove(node);
                }

            }
        }

        /// <summary>
        /// Places day index 0 five days before ReferenceDate, or before DateTime.Now (time of day
        /// included) when the sentinel is set. The reference column then sits at index 5.
        /// </summary>
        private void ComputeStartDate()
        {
            if (_items != null)
            {
                _startDate = (ReferenceDate != DefaultNoReferenceDate ? ReferenceDate : DateTime.Now).Subtract(TimeSpan.FromDays(5));
            }
        }

        #endregion

        #region view

        /// <summary>
        /// Draws the vertical grid and shading, and records where months, weeks and years start.
        /// The header methods draw from those lists, so this must run before DrawDates in each
        /// paint.
        /// </summary>
        private void DrawColumns(SKCanvas canvas)
        {
            // C# remainder keeps the dividend's sign. Example: width 28, offset -100, hidden
            // column: -100 % 28 = -16, so column 0 starts at x = -16, and dayIndex adds
            // (int)(100/28) = 3.
            _relativeOffsetX = _currentTasksColumnWidth + _canvasOffsetX % _columnWidth;
            _visibleColumnsCount = Math.Ceiling((canvasView.CanvasSize.Width - _relativeOffsetX) / _columnWidth);

            _visibleMonths.Clear();
            _visibleWeeks.Clear();
            _visibleYears.Clear();

            // Index one past the reference column. Lines at this index and the one before mark
            // both edges of the reference day, and the tint goes at index - 1. Example:
            // ReferenceDate is five days after the start, so the reference column is 5 and this
            // value is 6.
            var referenceDayIndex = (ReferenceDate - _startDate.Value).Days + 1;

            // Starts at -1 so a column whose left edge has scrolled off screen is still drawn.
            for (int columnIndex = -1; columnIndex < _visibleColumnsCount; columnIndex++)
            {
                var columnX = _relativeOffsetX + columnIndex * _columnWidth;
                var dayIndex = columnIndex + (int)(-_canvasOffsetX / _columnWidth);
                var date = _startDate.Value.AddDays(dayIndex);

                var isFirstDayOfMonth = date.Day == 1;
                var isFirstDayOfWeek = date.DayOfWeek == FirstDayOfWeek;
                var isFirstDayOfYear = date.DayOfYear == 1;
                // True for any column whose right edge passes the tasks column edge. Combined with
                // the empty-list checks below, it seeds each list once, so header labels start at
                // the visible left edge even mid-month.
                var isFirstVisibleColumn = columnX > _currentTasksColumnWidth - _columnWidth;

                if ((isFirstVisibleColumn && _visibleMonths.Count == 0) || isFirstDayOfMonth)
                {
                    _visibleMonths.Add(new Tuple<DateTime, float>(date, columnX));
                }
                if ((isFirstVisibleColumn && _visibleWeeks.Count == 0) || isFirstDayOfWeek)
                {
                    _visibleWeeks.Add(new Tuple<DateTime, float>(date, columnX));
                }
                if ((isFirstVisibleColumn && _visibleYears.Count == 0) || isFirstDayOfYear)
                {
                    _visibleYears.Add(new Tuple<DateTime, float>(date, columnX));
                }

                // In Days mode each column gets non-working-day shading, a grid line
                // (reference-colored at both edges of the reference day) and a tint over the
                // reference day.
                if (DatesGranularity == DatesGranularity.Days)
                {
                    if (!WeekModeExtensions.IsWorkDay(date, WeekMode, _holidayChecker))
                    {
                        canvas.DrawRect(columnX, _datesRowHeight, _columnWidth, canvasView.CanvasSize.Height, _notWorkingDayPaint);
                    }

                    var linePaint = dayIndex == referenceDayIndex || dayIndex == referenceDayIndex - 1 ? _referenceLinesPaint : _gridPaint;
                    canvas.DrawLine(columnX, _datesRowHeight, columnX, canvasView.CanvasSize.Height, linePaint);

                    if (dayIndex == referenceDayIndex - 1)
                    {
                        canvas.DrawRect(columnX, _datesRowHeight, _columnWidth, canvasView.CanvasSize.Height, _referenceBackgroundPaint);
                    }
                }
                else if (dayIndex == referenceDayIndex)
                {
                    canvas.DrawLine(columnX - _columnWidth / 2, _datesRowHeight, columnX - _columnWidth / 2, canvasView.CanvasSize.Height, _referenceLinesPaint);
                }

                // Coarser modes draw grid lines only at week or month boundaries, so narrow
                // columns don't become a solid block of lines.
                if ((DatesGranularity == DatesGranularity.Weeks && isFirstDayOfWeek) || (DatesGranularity == DatesGranularity.Months && isFirstDayOfMonth))
                {
                    canvas.DrawLine(columnX, _datesRowHeight, columnX, canvasView.CanvasSize.Height, _gridPaint);
                }
            }
        }

        /// <summary>
        /// Header layout by granularity: Days shows months in the top quarter, weeks in the second
        /// quarter and days in the bottom half. Weeks shows months on top and weeks below, each
        /// half height. Months shows years on top and months below.
        /// </summary>
        private void DrawDates(SKCanvas canvas)
        {
            canvas.DrawRect(0, 0, canvasView.CanvasSize.Width, _datesRowHeight, _whiteBackgroundPaint);
            canvas.DrawLine(_currentTasksColumnWidth, _datesRowHeight / 2, canvasView.CanvasSize.Width, _datesRowHeight / 2, _gridPaint);

            if (DatesGranularity == DatesGranularity.Days)
            {
                DrawDays(canvas);
            }
            if (DatesGranularity == DatesGranularity.Days || DatesGranularity == DatesGranularity.Weeks)
            {
                DrawWeeks(canvas);
            }
            DrawMonths(canvas);
            if (DatesGranularity == DatesGranularity.Months)
            {
                DrawYears(canvas);
            }
            // Drawn last in the header, so its round head sits over the header's bottom edge.
            DrawTodayLine(canvas);
        }

        private void DrawDays(SKCanvas canvas)
        {
            // Centers of the third and fourth quarters of the header, which hold the weekday
            // letter and the day number.
            var dayLetterRowCenter = 5 * _datesRowHeight / 8;
            var dayNumberRowCenter = 7 * _datesRowHeight / 8;
            // Adding half the cap height to a row center centers uppercase glyphs vertically on
            // that center. The metrics come from _itemLabelPaint, which has the same text size as
            // the paint used to draw.
            var dayLetterBaseline = _itemLabelPaint.FontMetrics.CapHeight / 2 + dayLetterRowCenter;
            var dayNumberBaseline = _itemLabelPaint.FontMetrics.CapHeight / 2 + dayNumberRowCenter;

            canvas.DrawRect(_currentTasksColumnWidth, _datesRowHeight / 2, canvasView.CanvasSize.Width - _currentTasksColumnWidth, _datesRowHeight / 2, _daysPaint);

            for (int columnIndex = -1; columnIndex < _visibleColumnsCount; columnIndex++)
            {
                var columnX = _relativeOffsetX + columnIndex * _columnWidth;
                var dayIndex = columnIndex + (int)(-_canvasOffsetX / _columnWidth);
                var date = _startDate.Value.AddDays(dayIndex);
                // Lines at the left edge of the reference day and at the left edge of the
                // following day frame the reference column.
                var isReferenceLine = date == ReferenceDate || date == ReferenceDate.AddDays(1);

                canvas.DrawLine(columnX, _datesRowHeight / 2, columnX, _datesRowHeight, isReferenceLine ? _referenceLinesPaint : _gridPaint);

                if (date == ReferenceDate)
                {
                    canvas.DrawRect(columnX, _datesRowHeight / 2, _columnWidth, _datesRowHeight / 2f, _referenceBackgroundPaint);
                }
                else if (!WeekModeExtensions.IsWorkDay(date, WeekMode, _holidayChecker))
                {
                    canvas.DrawRect(columnX, _datesRowHeight / 2, _columnWidth, _datesRowHeight / 2f, _notWorkingDayPaint);
                }

                canvas.DrawLine(columnX, _datesRowHeight / 2, columnX, _datesRowHeight, isReferenceLine ? _referenceLinesPaint : _gridPaint);

                var dayNumber = date.Day.ToString();
                var dayNumberWidth = _itemLabelPaint.MeasureText(dayNumber);
                var dayNumberX = columnX + _columnWidth / 2 - dayNumberWidth / 2;

                // First letter of the current culture's abbreviated weekday name, uppercased.
                var dayLetter = date.ToString("ddd")[0].ToString().ToUpper();
                var dayLetterWidth = _itemLabelPaint.MeasureText(dayLetter);
                var dayLetterX = columnX + _columnWidth / 2 - dayLetterWidth / 2;

                canvas.DrawText(dayNumber, dayNumberX, dayNumberBaseline, _weeksDaysTextPaint);
                canvas.DrawText(dayLetter, dayLetterX, dayLetterBaseline, _weeksDaysTextPaint);
            }
        }

        /// <summary>
        /// Draws one label per week range recorded by DrawColumns. Each range runs from its start
        /// x, kept out of the tasks column, to the next range's start, or to the canvas edge for
        /// the last one.
        /// </summary>
        private void DrawWeeks(SKCanvas canvas)
        {
            var weeksRowHeight = DatesGranularity == DatesGranularity.Days ? _datesRowHeight / 4 : _datesRowHeight / 2;
            var weeksRowTop = weeksRowHeight;
            var textBaseline = _itemLabelPaint.FontMetrics.CapHeight / 2 + weeksRowTop + weeksRowHeight / 2;

            canvas.DrawRect(_currentTasksColumnWidth, weeksRowTop, canvasView.CanvasSize.Width - _currentTasksColumnWidth, weeksRowHeight, _weeksPaint);

            for (int i = 0; i < _visibleWeeks.Count; i++)
            {
                var week = _visibleWeeks[i];
                var nextWeek = i < _visibleWeeks.Count - 1 ? _visibleWeeks[i + 1] : null;
                var previousWeek = i > 0 ? _visibleWeeks[i - 1] : null;

                // Week label: the localized week letter followed by the calendar week number,
                // using the FirstFullWeek rule and FirstDayOfWeek.
                var weekText = string.Format("{0}{1}", General.weekLetter.ToUpper(), CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(week.Item1, CalendarWeekRule.FirstFullWeek, FirstDayOfWeek));
                var textWidth = _itemLabelPaint.MeasureText(weekText);
                var endX = nextWeek == null ? canvasView.CanvasSize.Width : nextWeek.Item2;
                var startX = previousWeek == null ? _currentTasksColumnWidth : Math.Max(week.Item2, _currentTasksColumnWidth);

                // A separator is drawn only for boundaries inside the canvas; the last range has
                // none.
                if (endX < canvasView.CanvasSize.Width)
                {
                    canvas.DrawLine(endX, weeksRowTop, endX, weeksRowTop + weeksRowHeight, _gridPaint);
                }

                // The label is centered in its range. If even left-aligned text would run past the
                // right edge, it is left-aligned instead. If centering would push it under the
                // tasks column, it is right-aligned to the range end, which keeps a partly hidden
                // week's label visible.
                var textX = startX + (endX - startX) / 2 - textWidth / 2;
                if (startX + textWidth > canvasView.CanvasSize.Width)
                {
                    textX = startX;
                }
                else if (textX < _currentTasksColumnWidth)
                {
                    textX = endX - textWidth;
                }

                canvas.DrawText(weekText, textX, textBaseline, _weeksDaysTextPaint);
            }
        }

        /// <summary>
        /// Same range and label placement as DrawWeeks, drawn on the accent-colored band. In Months
        /// mode the band moves down to the lower half of the header.
        /// </summary>
        private void DrawMonths(SKCanvas canvas)
        {
            var monthsRowHeight = DatesGranularity == DatesGranularity.Days ? _datesRowHeight / 4 : _datesRowHeight / 2;
            var monthsRowTop = DatesGranularity == DatesGranularity.Months ? _datesRowHeight / 2 : 0;
            var textBaseline = _itemLabelPaint.FontMetrics.CapHeight / 2 + monthsRowTop + monthsRowHeight / 2;

            canvas.DrawRect(_currentTasksColumnWidth, 0, canvasView.CanvasSize.Width - _currentTasksColumnWidth, monthsRowHeight, _accentColorDefaultPaint);

            for (int i = 0; i < _visibleMonths.Count; i++)
            {
                var month = _visibleMonths[i];
                var nextMonth = i < _visibleMonths.Count - 1 ? _visibleMonths[i + 1] : null;
                var previousMonth = i > 0 ? _visibleMonths[i - 1] : null;

                // Months mode shows the abbreviated month name, other modes the culture's
                // year-month pattern, each with its first letter uppercased.
                var monthText = StringUtils.ToUpperFirstLetter(DatesGranularity == DatesGranularity.Months ? month.Item1.ToString("MMM") : month.Item1.ToString("y"));
                var textWidth = _itemLabelPaint.MeasureText(monthText);
                var endX = nextMonth == null ? canvasView.CanvasSize.Width : nextMonth.Item2;
                // Unlike the weeks, a non-first month starts at its recorded x, not kept out of
                // the tasks column.
                var startX = previousMonth == null ? _currentTasksColumnWidth : month.Item2;

                if (endX < canvasView.CanvasSize.Width)
                {
                    canvas.DrawLine(endX, monthsRowTop, endX, monthsRowTop + monthsRowHeight, _gridPaint);
                }

                var textX = startX + (endX - startX) / 2 - textWidth / 2;
                if (startX + textWidth > canvasView.CanvasSize.Width)
                {
                    textX = startX;
                }
                else if (textX < _currentTasksColumnWidth)
                {
                    textX = endX - textWidth;
                }

                // A clone per label, so the gray color used in Months mode doesn't change the
                // shared paint.
                var textPaint = _monthsTextPaint.Clone();
                if (DatesGranularity == DatesGranularity.Months)
                {
                    textPaint.Color = _grayTextColor;
                }
                canvas.DrawText(monthText, textX, textBaseline, textPaint);
            }
        }

        /// <summary>
        /// Years exist only in Months mode, in the header's top half. Each label is centered in its
        /// range with no edge fallback.
        /// </summary>
        private void DrawYears(SKCanvas canvas)
        {
            var yearsRowHeight = _datesRowHeight / 2;
            var yearsRowTop = 0;
            var textBaseline = _itemLabelPaint.FontMetrics.CapHeight / 2 + yearsRowTop + yearsRowHeight / 2;

            for (int i = 0; i < _visibleYears.Count; i++)
            {
                var year = _visibleYears[i];
                var nextYear = i < _visibleYears.Count - 1 ? _visibleYears[i + 1] : null;
                var previousYear = i > 0 ? _visibleYears[i - 1] : null;

                var yearText = year.Item1.Year.ToString();
                var textWidth = _itemLabelPaint.MeasureText(yearText);
                var endX = nextYear == null ? canvasView.CanvasSize.Width : nextYear.Item2;
                var startX = previousYear == null ? _currentTasksColumnWidth : Math.Max(year.Item2, _currentTasksColumnWidth);

                if (endX < canvasView.CanvasSize.Width)
                {
                    canvas.DrawLine(endX, yearsRowTop, endX, yearsRowTop + yearsRowHeight, _gridPaint);
                }

                var textX = startX + (endX - startX) / 2 - textWidth / 2;
                canvas.DrawText(yearText, textX, textBaseline, _monthsTextPaint);
            }
        }

        /// <summary>
        /// Vertical line at the center of today's column. It uses _todayDate, fixed when the
        /// control was built, not ReferenceDate.
        /// </summary>
        public void DrawTodayLine(SKCanvas canvas)
        {
            var todayX = (_todayDate - _startDate.Value).Days * _columnWidth + _canvasOffsetX + _currentTasksColumnWidth + _columnWidth / 2;
            canvas.DrawLine(todayX, _datesRowHeight, todayX, canvasView.CanvasSize.Height, _todayLinePaint);
            canvas.DrawCircle(todayX, _datesRowHeight, _todayLineHeadRadius, _todayLinePaint);
        }

        /// <summary>
        /// Top margin for the planned bar. If the real bar is also shown, the planned bar sits 5/8
        /// into the spare height; otherwise 4/8, which centers it. Example: with 16 spare pixels
        /// the result is 10 or 8.
        /// </summary>
        private float GetItemTopMarginForExpectedPeriod(GanttItemViewModel ganttItem)
        {
            var itemHeight = ganttItem is GanttGroupViewModel ? _groupsHeight : _itemsHeight;
            return (ganttItem.CanShowRealPeriod ? 5 : 4) * (_rowHeight - itemHeight) / 8f;
        }

        /// <summary>
        /// Mirror of the planned margin: 3/8 when both bars are shown, so the two bars overlap with
        /// an offset. Example: with 16 spare pixels the result is 6 or 8.
        /// </summary>
        private float GetItemTopMarginForRealPeriod(GanttItemViewModel ganttItem)
        {
            var itemHeight = ganttItem is GanttGroupViewModel ? _groupsHeight : _itemsHeight;
            return (ganttItem.CanShowExpectedPeriod ? 3 : 4) * (_rowHeight - itemHeight) / 8f;
        }

        /// <summary>
        /// Left edge of the reference date's column, computed the same way as bar positions.
        /// </summary>
        private float GetReferenceDateXPosition()
        {
            return (ReferenceDate - _startDate.Value).Days * _columnWidth + _canvasOffsetX + _currentTasksColumnWidth;
        }

        /// <summary>
        /// Draws only the rows in view. First row = floor(-offsetY / rowHeight), at least 0; last =
        /// ceil(first + canvasHeight / rowHeight), capped at count - 1. Example: offset -100 with
        /// 44-pixel rows gives first row 2, drawn 12 pixels above the header bottom.
        /// </summary>
        private void DrawItems(SKCanvas canvas)
        {
            _relativeOffsetY = _canvasOffsetY % _rowHeight;
            _firstVisibleRowIndex = Math.Max(0, (int)(-_canvasOffsetY / _rowHeight));
            _lastVisibleRowIndex = Math.Min(Math.Ceiling(_firstVisibleRowIndex + canvasView.CanvasSize.Height / _rowHeight), _items.Count - 1);

            // Screen row counter starting at 0, separate from itemIndex, which indexes _items.
            var rowIndex = 0;
            for (int itemIndex = _firstVisibleRowIndex; itemIndex <= _lastVisibleRowIndex; itemIndex++)
            {
                var item = _items[itemIndex].Data;
                if (item is GanttGroupViewModel group)
                {
                    DrawSection(canvas, group, rowIndex);
                }
                else
                {
                    DrawItem(canvas, item, rowIndex);
                    DrawItemText(canvas, item, rowIndex);
                }
                rowIndex++;
            }
        }

        /// <summary>
        /// Puts the title inside the bar. When the real bar is shown and the planned start is
        /// earlier, the later-starting rectangle is used, otherwise the leftmost one. It relies on
        /// DrawItem having just recorded rectangles for this item in this paint.
        /// </summary>
        private void DrawItemText(SKCanvas canvas, GanttItemViewModel ganttItem, int index)
        {
            SKPaint paint = ganttItem is GanttGroupViewModel ? _itemLabelBoldPaint : _itemLabelPaint;

            var relevantValue = ganttItem.CanShowRealPeriod && ganttItem.ExpectedStartDate < ganttItem.StartDate.Value
                ? _visibleItemsLocations[ganttItem].Max(location => location.Left)
                : _visibleItemsLocations[ganttItem].Min(location => location.Left);

            var relevantRect = _visibleItemsLocations[ganttItem].Last(location => location.Left == relevantValue);
            var textX = relevantValue + ((double)4).ToPhysicalPixel();
            // Passing the rectangle height as both height and line height limits wrapping to one
            // line, so only a cut-down first line is drawn.
            var lines = GetTextLines(ganttItem.Title, relevantRect.Width - ((double)5).ToPhysicalPixel(), relevantRect.Height, relevantRect.Height, paint);

            var textY = relevantRect.Top + relevantRect.Height / 2 + paint.FontMetrics.CapHeight / 2;
            textY += ganttItem is GanttGroupViewModel ? _sectionsTicksHeight * 0.9f : 0f;

            if (lines.Any())
            {
                canvas.DrawText(lines.First(), textX, textY, paint);
            }
        }

        /// <summary>
        /// Draws the planned bar as a background fill with the state paint over it, then the real
        /// bar. The top-left of the last bar drawn anchors the progress and late tags. A late to-do
        /// item also gets a marker in the reference column, which is added as an extra hit
        /// rectangle.
        /// </summary>
        private void DrawItem(SKCanvas canvas, GanttItemViewModel ganttItem, int index)
        {
            var canShowExpectedPeriod = ganttItem.CanShowExpectedPeriod;
            var canShowRealPeriod = ganttItem.CanShowRealPeriod;
            float blocX = 0;
            float blocY = 0;
            var itemHeight = ganttItem is GanttGroupViewModel ? _groupsHeight : _itemsHeight;
            var rowY = index * _rowHeight + _relativeOffsetY + _datesRowHeight;

            if (canShowExpectedPeriod)
            {
                DrawItemPeriod(canvas, ganttItem, false, _expectedPeriodBackgroundPaint, index, itemHeight);
                (blocX, blocY) = DrawItemPeriod(canvas, ganttItem, false, GanttItemStateExtension.GetExpectedPeriodPaint(ganttItem.State), index, itemHeight);
            }

            if (canShowRealPeriod)
            {
                (blocX, blocY) = DrawItemPeriod(canvas, ganttItem, true, GanttItemStateExtension.GetRealPeriodPaint(ganttItem.State), index, itemHeight);
            }

            DrawSegmentLine(canvas, ganttItem, index);

            if (ganttItem.State == GanttItemState.InProgress)
            {
                DrawProgressTag(canvas, ganttItem, blocX, blocY + ((double)2).ToPhysicalPixel());
            }

            if (ganttItem.HasDelay)
            {
                // When a progress tag is present, the late tag moves right by one tag width plus
                // margin, so the two sit side by side.
                DrawLateTag(canvas, ganttItem, blocX + (ganttItem.State == GanttItemState.InProgress ? _tagsWidth + _tagsXMarginFromBloc : 0), blocY + ((double)2).ToPhysicalPixel());
            }

            if (ganttItem.IsTodoLate(ReferenceDate))
            {
                DrawTodoLateTag(canvas, GetReferenceDateXPosition() + _columnWidth / 2, rowY + _rowHeight / 2);
                AddItemLocation(ganttItem, GetReferenceDateXPosition(), rowY, _columnWidth, _rowHeight);
            }
        }

        /// <summary>
        /// Draws a group as a thin accent bar from StartDate to EndDate inclusive, with small
        /// triangles hanging down at both ends. Example: the 3rd to the 5th gives 2 + 1 = 3
        /// columns. It needs both dates, which come from aggregating the children.
        /// </summary>
        private void DrawSection(SKCanvas canvas, GanttGroupViewModel ganttSection, int index)
        {
            var topMargin = (_rowHeight - _sectionsHeight) / 2f;
            var sectionX = (ganttSection.StartDate.Value - _startDate.Value).Days * _columnWidth + _canvasOffsetX + _currentTasksColumnWidth;
            var sectionY = index * _rowHeight + _relativeOffsetY + _datesRowHeight + topMargin;
            var sectionWidth = ((ganttSection.EndDate.Value - ganttSection.StartDate.Value).Days + 1) * _columnWidth;

            canvas.DrawRect(sectionX, sectionY, sectionWidth, _sectionsHeight, _accentColorDefaultPaint);

            var leftTick = new SKPath();
            leftTick.MoveTo(sectionX, sectionY);
            leftTick.LineTo(sectionX, sectionY + _sectionsTicksHeight);
            leftTick.LineTo(sectionX + _sectionsTicksHeight, sectionY);
            leftTick.LineTo(sectionX, sectionY);
            canvas.DrawPath(leftTick, _accentColorDefaultPaint);

            var rightTick = new SKPath();
            rightTick.MoveTo(sectionX + sectionWidth, sectionY);
            rightTick.LineTo(sectionX + sectionWidth, sectionY + _sectionsTicksHeight);
            rightTick.LineTo(sectionX + sectionWidth - _sectionsTicksHeight, sectionY);
            rightTick.LineTo(sectionX + sectionWidth, sectionY);
            canvas.DrawPath(rightTick, _accentColorDefaultPaint);

            // The hit rectangle starts 5 scaled units above the bar and is tick height plus 5
            // tall, which makes the thin bar easier to tap.
            AddItemLocation(ganttSection, sectionX, sectionY - ((double)5).ToPhysicalPixel(), sectionWidth, _sectionsTicksHeight + ((double)5).ToPhysicalPixel());
        }

        /// <summary>
        /// Draws one bar and returns its top-left. Width counts whole days with the end day
        /// included. A real period in progress is drawn one column shorter with an arrow tip, and
        /// its last column is filled with diagonal hatching clipped to the full rounded rectangle.
        /// </summary>
        private (float, float) DrawItemPeriod(SKCanvas canvas, GanttItemViewModel ganttItem, bool isRealPeriod, SKPaint paint, int rowIndex, float height)
        {
            var period = isRealPeriod ? ganttItem.ValidPeriod.Value : ganttItem.ExpectedPeriod.Value;
            var periodStart = period.Item1;
            var periodEnd = period.Item2;

            var topMargin = isRealPeriod ? GetItemTopMarginForRealPeriod(ganttItem) : GetItemTopMarginForExpectedPeriod(ganttItem);
            var x = (periodStart - _startDate.Value).Days * _columnWidth + _canvasOffsetX + _currentTasksColumnWidth;
            var y = rowIndex * _rowHeight + _relativeOffsetY + _datesRowHeight + topMargin;
            var width = ((periodEnd - periodStart).Days + 1) * _columnWidth;

            var isRealPeriodInProgress = isRealPeriod && ganttItem.State == GanttItemState.InProgress;
            var path = new SKPath();
            var fullRect = new SKRect(x, y, x + width, y + height);
            var bodyRect = new SKRect(x, y, x + width - _columnWidth * (isRealPeriodInProgress ? 1 : 0), y + height);

            path.MoveTo(x, y);
            if (isRealPeriodInProgress)
            {
                path.AddRect(bodyRect, SKPathDirection.Clockwise);

                canvas.Save();
                // Intersecting with the full rounded bar keeps the hatch, and everything drawn
                // before the Restore below, inside the bar's outline.
                canvas.ClipRoundRect(new SKRoundRect(fullRect, _itemsCornerRadius), SKClipOperation.Intersect, false);

                var hatchPaint = paint.Clone();
                hatchPaint.Style = SKPaintStyle.Stroke;
                hatchPaint.StrokeWidth = ((double)5).ToPhysicalPixel();

                // Hatch square as wide as the bar and centered on it vertically, so it still
                // covers the bar after rotating around the center.
                var hatchPath = GetHatchPath(fullRect.Left, fullRect.MidY - fullRect.Width / 2, fullRect.Width, fullRect.Width, ((double)10).ToPhysicalPixel());
                var arrowWidth = 15f.ToPhysicalPixel();
                // Angle of the arrow's slanted edge (bar height over a 15-unit run), so the
                // stripes run parallel to the arrow tip.
                var rotation = SKMatrix.CreateRotation(-(float)Math.Asin(_itemsHeight / Math.Sqrt(Math.Pow(arrowWidth, 2) + Math.Pow(_itemsHeight, 2))), fullRect.MidX, fullRect.MidY);
                hatchPath.Transform(rotation);
                canvas.DrawPath(hatchPath, hatchPaint);

                // Triangle from the body's bottom right to a point 15 scaled units further right
                // at the top, forming the arrow tip.
                path.MoveTo(bodyRect.Right, bodyRect.Bottom);
                path.LineTo(bodyRect.Right + ((double)15).ToPhysicalPixel(), bodyRect.Top);
                path.LineTo(bodyRect.Right, bodyRect.Top);
            }
            else
            {
                path.AddRoundRect(bodyRect, _itemsCornerRadius, _itemsCornerRadius, SKPathDirection.Clockwise);
            }

            canvas.DrawPath(path, paint);
            canvas.Restore();

            // Recorded after drawing, so taps and DrawItemText can find this bar.
            AddItemLocation(ganttItem, x, y, width, height);
            return (x, y);
        }

        /// <summary>
        /// Horizontal lines every `space` pixels from y down to y + height. Example: height 100
        /// with spacing 10 gives 10 lines, at y through y + 90.
        /// </summary>
        private SKPath GetHatchPath(float x, float y, float width, float height, float space)
        {
            var path = new SKPath();
            var currentY = y;
            var bottom = y + height;
            var lineIndex = 0;
            while (currentY < bottom)
            {
                path.MoveTo(x, y + space * lineIndex);
                path.LineTo(x + width, y + space * lineIndex);
                currentY += space;
                lineIndex++;
            }
            return path;
        }

        /// <summary>
        /// When planned and real periods don't overlap, a line joins the end of the earlier one to
        /// the start of the later one, both end days left out. Example: planned ends the 5th, real
        /// starts the 9th: the line starts at the 6th's column and covers 3 columns.
        /// </summary>
        private void DrawSegmentLine(SKCanvas canvas, GanttItemViewModel ganttItem, int rowIndex)
        {
            if (ganttItem.CanShowExpectedPeriod && ganttItem.CanShowRealPeriod)
            {
                var expectedBeforeReal = ganttItem.ExpectedEndDate < ganttItem.StartDate;
                if (expectedBeforeReal || ganttItem.ValidPeriod.Value.Item2 < ganttItem.ExpectedStartDate.Value)
                {
                    var segmentStart = expectedBeforeReal ? ganttItem.ExpectedEndDate.Value : ganttItem.ValidPeriod.Value.Item2;
                    var segmentEnd = expectedBeforeReal ? ganttItem.StartDate.Value : ganttItem.ExpectedStartDate.Value;

                    var lineX = ((segmentStart - _startDate.Value).Days + 1) * _columnWidth + _canvasOffsetX + _currentTasksColumnWidth;
                    var lineY = rowIndex * _rowHeight + _relativeOffsetY + _datesRowHeight + _itemsHeight - ((double)8).ToPhysicalPixel();
                    var lineWidth = ((segmentEnd - segmentStart).Days - 1) * _columnWidth;

                    canvas.DrawLine(lineX, lineY, lineX + lineWidth, lineY, new SKPaint { Color = GanttItemStateExtension.GetStateColor(ganttItem.State) });
                }
            }
        }

        /// <summary>
        /// An item can collect several rectangles per paint (planned, real, late marker). The
        /// dictionary is cleared at the start of every paint.
        /// </summary>
        private void AddItemLocation(GanttItemViewModel item, float x, float y, float width, float height)
        {
            if (!_visibleItemsLocations.ContainsKey(item))
            {
                _visibleItemsLocations.Add(item, new List<SKRect>());
            }
            _visibleItemsLocations[item].Add(SKRect.Create(x, y, width, height));
        }

        /// <summary>
        /// Pill with the item's progression text on the in-progress state color.
        /// </summary>
        private void DrawProgressTag(SKCanvas canvas, GanttItemViewModel ganttItem, float blocX, float blocY)
        {
            DrawTag(canvas, ganttItem.ProgressionToDisplay, blocX, blocY, GanttItemStateExtension.GetStateColor(GanttItemState.InProgress), _gray2TextColor, null);
        }

        /// <summary>
        /// Empty pill on the delay color, then an icon left of center and the delay text right of
        /// it. The shared tags text paint is set to white first.
        /// </summary>
        private void DrawLateTag(SKCanvas canvas, GanttItemViewModel ganttItem, float blocX, float blocY)
        {
            _tagsTextPaint.Color = SKColors.White;
            var tagCenterX = blocX + _tagsWidth / 2 + _tagsXMarginFromBloc;
            DrawTag(canvas, string.Empty, blocX, blocY, _delayColor, SKColors.White, null);
            canvas.DrawText('\uF017'.ToString(), tagCenterX - ((double)8).ToPhysicalPixel(), blocY + ((double)3).ToPhysicalPixel(), _lateTagAwesomePaint);
            canvas.DrawText(ganttItem.DelayToDisplay, tagCenterX + ((double)3).ToPhysicalPixel(), blocY + _tagsTextPaint.FontMetrics.CapHeight / 2, _tagsTextPaint);
        }

        private void DrawDoneTag(SKCanvas canvas, float blocX, float blocY)
        {
            DrawTag(canvas, '\uF00C'.ToString(), blocX, blocY, GanttItemStateExtension.GetStateColor(GanttItemState.Done), SKColors.White, _doneCheckTagPaint);
        }

        /// <summary>
        /// Pill centered vertically on blocY with fully rounded ends, filled and then outlined.
        /// Text is drawn at the pill's center x because the paints use centered alignment. The
        /// chosen paint's color is changed and stays changed after the call.
        /// </summary>
        private void DrawTag(SKCanvas canvas, string tagText, float blocX, float blocY, SKColor background, SKColor textColor, SKPaint optionalTextPaint = null)
        {
            var textPaint = optionalTextPaint ?? _tagsTextPaint;
            var tagX = blocX + _tagsXMarginFromBloc;
            var tagY = blocY - _tagsHeight / 2;
            var textX = tagX + _tagsWidth / 2;
            var textY = tagY + _tagsHeight / 2 + textPaint.FontMetrics.CapHeight / 2;

            var tagRect = new SKRoundRect(new SKRect(tagX, tagY, tagX + _tagsWidth, tagY + _tagsHeight), _tagsHeight / 2);
            canvas.DrawRoundRect(tagRect, new SKPaint { Color = background });
            canvas.DrawRoundRect(tagRect, _tagContourPaint);

            textPaint.Color = textColor;
            canvas.DrawText(tagText, textX, textY, textPaint);
        }

        /// <summary>
        /// White disc of half the icon's text size behind the icon, so it stands out over grid
        /// lines and bars.
        /// </summary>
        private void DrawTodoLateTag(SKCanvas canvas, float blocX, float blocY)
        {
            canvas.DrawCircle(blocX, blocY + ((double)1).ToPhysicalPixel(), _todoLateTagPaint.TextSize / 2, _todoLateTagBackgroundPaint);
            canvas.DrawText('\uF06A'.ToString(), blocX, blocY + _todoLateTagPaint.FontMetrics.CapHeight / 2, _todoLateTagPaint);
        }

        /// <summary>
        /// Draws the tasks column rows. It also records each row's top and each group's clickable
        /// width, which GetTouchedLineNode and IsGroupToggleClicked read, so taps on rows only work
        /// while the column is shown.
        /// </summary>
        private void DrawLabels(SKCanvas canvas)
        {
            if (_showTasksColumn)
            {
                canvas.DrawRect(0, 0, _currentTasksColumnWidth, canvasView.CanvasSize.Height, _whiteBackgroundPaint);

                var rowIndex = 0;
                for (int itemIndex = _firstVisibleRowIndex; itemIndex <= _lastVisibleRowIndex; itemIndex++)
                {
                    var node = _items[itemIndex];
                    var item = node.Data;
                    var rowY = rowIndex * _rowHeight + _relativeOffsetY + _datesRowHeight;
                    _visibleRowsInfo.Add(node, rowY);

                    // Groups indent by their depth and leaf items by one less, so a leaf lines up
                    // with its parent group's chevron. Example: a depth-2 leaf starts two margins
                    // from the left.
                    var indentLevel = item.DepthLevel - (item is GanttGroupViewModel ? 0 : 1);
                    var labelX = _xMargin + _xMargin * indentLevel;

                    if (node is ITree<GanttItemViewModel> treeNode && treeNode.Data is GanttGroupViewModel)
                    {
                        var chevronY = rowY + _rowHeight / 2;
                        var chevronX = labelX + _groupChevronWidth / 2 + _xMargin;
                        // Chevron rotated 0 when open and 270 when closed, with width and height
                        // swapped to match the rotation.
                        DrawingHelper.DrawChevron(canvas, _groupChevronPaint, chevronX, chevronY, treeNode.IsOpen ? 0 : 270, treeNode.IsOpen ? _groupChevronWidth : _groupChevronHeight, treeNode.IsOpen ? _groupChevronHeight : _groupChevronWidth);

                        var textX = labelX + _groupChevronWidth + _xMargin + 8f.ToPhysicalPixel();
                        Drawtext(canvas, item, _itemLabelBoldPaint, textX, rowY, _currentTasksColumnWidth - textX, _rowHeight);
                        // Stored width runs from the label's x to the column's right edge,
                        // matching the area IsGroupToggleClicked checks.
                        _visibleGroupsClickableWidth.Add(treeNode, _currentTasksColumnWidth - labelX);
                    }
                    else
                    {
                        // Leaf text leaves room on the right for a tag plus margins on both sides.
                        var textWidth = _currentTasksColumnWidth - _xMargin - labelX - _tagsWidth - 2 * _tagsXMarginFromBloc;
                        Drawtext(canvas, item, _itemLabelPaint, labelX, rowY, textWidth, _rowHeight);

                        var tagsX = _currentTasksColumnWidth - _tagsWidth - 2 * _tagsXMarginFromBloc;

                        if (item.State == GanttItemState.InProgress)
                        {
                            var rowCenterY = rowY + _rowHeight / 2;
                            // When the item is also late, the status tag moves up half a tag so
                            // the late tag can sit below it.
                            var tagY = item.HasDelay ? rowCenterY - _tagsHeight / 2 - _tagsXMarginFromBloc / 4 : rowCenterY;
                            DrawProgressTag(canvas, item, tagsX, tagY);
                        }

                        if (item.State == GanttItemState.Done)
                        {
                            var rowCenterY = rowY + _rowHeight / 2;
                            var tagY = item.HasDelay ? rowCenterY - _tagsHeight / 2 - _tagsXMarginFromBloc / 4 : rowCenterY;
                            DrawDoneTag(canvas, tagsX, tagY);
                        }

                        if (item.HasDelay)
                        {
                            var lateTagY = rowY + _rowHeight / 2 + _tagsHeight / 2 + _tagsXMarginFromBloc / 4;
                            DrawLateTag(canvas, item, tagsX, lateTagY);
                        }

                        if (item.State == GanttItemState.Todo && item.ExpectedEndDate < ReferenceDate)
                        {
                            var rowCenterY = rowY + _rowHeight / 2;
                            var tagY = item.HasDelay ? rowCenterY - _tagsHeight / 2 - _tagsXMarginFromBloc / 4 - ((double)2).ToPhysicalPixel() : rowCenterY;
                            DrawTodoLateTag(canvas, _currentTasksColumnWidth - _tagsWidth / 2 - _tagsXMarginFromBloc, tagY);
                        }
                    }

                    var isTree = node is ITree<GanttItemViewModel>;
                    // Group rows, and rows whose next row is shallower (the end of a nested
                    // block), get the accent separator. The end-of-block line starts further left,
                    // one margin per extra level climbed. The index check keeps _items[itemIndex +
                    // 1] inside the visible range.
                    var isGroupSeparator = isTree || (itemIndex < _lastVisibleRowIndex && item.DepthLevel > _items[itemIndex + 1].Data.DepthLevel);
                    var separatorX = isGroupSeparator && !isTree ? labelX - (item.DepthLevel - _items[itemIndex + 1].Data.DepthLevel - 1) * _xMargin : labelX;
                    SKPaint separatorPaint = isGroupSeparator ? _groupSeparatorLinePaint : _basicSeparatorLinePaint;
                    canvas.DrawLine(separatorX, rowY + _rowHeight, _currentTasksColumnWidth, rowY + _rowHeight, separatorPaint);

                    rowIndex++;
                }
            }
        }

        /// <summary>
        /// Draws a title centered vertically in its box, uppercased for groups. Wrapped lines are
        /// computed on first draw and cached per item until RefreshItems clears them. Example: a
        /// single line gives baseline y + height/2 + capHeight/2, which centers it.
        /// </summary>
        private void Drawtext(SKCanvas canvas, GanttItemViewModel item, SKPaint paint, float x, float y, float width, float height)
        {
            if (string.IsNullOrWhiteSpace(item.Title))
            {
                return;
            }

            var text = item is GanttGroupViewModel ? item.Title.ToUpper() : item.Title;
            var lineSpacing = 10;
            var lineHeight = paint.FontMetrics.CapHeight + lineSpacing;

            if (!_ganttItemLabelLines.ContainsKey(item))
            {
                _ganttItemLabelLines.Add(item, GetTextLines(text, width, height, lineHeight, paint));
            }

            var lines = _ganttItemLabelLines[item];
            var firstLineY = y - lineSpacing / 2 + height / 2 - lineHeight * lines.Count / 2 + lineHeight;
            for (int lineIndex = 0; lineIndex < lines.Count; lineIndex++)
            {
                canvas.DrawText(lines[lineIndex], x, firstLineY + lineIndex * lineHeight, paint);
            }
        }

        /// <summary>
        /// Wraps text into at most two lines, or fewer if height divided by line height is smaller.
        /// Words that don't fit are hyphenated. When lines run out, the last three characters of
        /// the last line are replaced with "...", as in "Planning" becoming "Plann...". Text that
        /// already fits comes back as one line.
        /// </summary>
        private List<string> GetTextLines(string text, double width, double height, double lineHeight, SKPaint paint)
        {
            var lines = new List<string> { string.Empty };

            if (paint.MeasureText(text) < width)
            {
                lines[0] = text;
                return lines;
            }

            var maxLinesCount = Math.Min((int)(height / lineHeight), 2);
            var words = text.Split(' ').ToList();
            var needsNewLine = false;

            for (int wordIndex = 0; wordIndex < words.Count; wordIndex++)
            {
                if (needsNewLine)
                {
                    if (lines.Count == maxLinesCount)
                    {
                        var lastLine = lines[lines.Count - 1];
                        lines[lines.Count - 1] = lastLine.Remove(Math.Max(lastLine.Length - 3, 0), Math.Min(3, lastLine.Length)) + "...";
                        break;
                    }
                    lines.Add(string.Empty);
                }

                var word = words[wordIndex];
                var currentLine = lines[lines.Count - 1];
                needsNewLine = false;

                var currentLineWidth = paint.MeasureText(currentLine);
                var spaceWidth = word.IndexOf(" ") >= 0 ? paint.MeasureText(" ") : 0f;
                // The first word starts the line on its own. Later words are added after a space
                // when the line is not empty.
                var candidateLine = wordIndex == 0 ? words[0] : currentLine + (currentLine.Length == 0 ? "" : " ") + word;

                if (paint.MeasureText(candidateLine) <= width)
                {
                    lines[lines.Count - 1] = candidateLine;
                    continue;
                }

                // The word doesn't fit in what is left of this line. As many leading characters as
                // fit with a hyphen stay here, and the rest goes back in as the next word to wrap.
                // A word that fits the remaining space but not the full line starts a new line
                // instead.
                if (paint.MeasureText(word) > width - currentLineWidth)
                {
                    var remainingWidth = width - currentLineWidth;
                    var hyphenWidth = paint.MeasureText("-");
                    var wordStart = string.Empty;

                    foreach (var character in word)
                    {
                        var extendedStart = wordStart + character;
                        if (spaceWidth + paint.MeasureText(extendedStart) + hyphenWidth < remainingWidth)
                        {
                            wordStart = extendedStart;
                        }
                        else
                        {
                            lines[lines.Count - 1] += (string.IsNullOrWhiteSpace(currentLine) ? string.Empty : " ") + wordStart + "-";
                            needsNewLine = true;
                            // If no character fits, the whole word moves to the next line
                            // unchanged.
                            words.Insert(wordIndex + 1, string.IsNullOrWhiteSpace(wordStart) ? word : word.Replace(wordStart, ""));
                            break;
                        }
                    }
                }
                else
                {
                    // Out of lines: the remaining words are dropped.
                    if (lines.Count == maxLinesCount)
                    {
                        break;
                    }
                    lines.Add(word);
                }
            }

            return lines;
        }

        private void DrawTasksColumnToggle(SKCanvas canvas)
        {
            canvas.DrawRoundRect(_tasksColumnVisibilityTogglePosition, _toggleCornerRadius, _toggleCornerRadius, _accentColorDefaultPaint);
            // The chevron points 90 when the column is shown and 270 when hidden.
            DrawingHelper.DrawChevron(canvas, _toggleChevronPaint, _tasksColumnVisibilityTogglePosition.MidX, _tasksColumnVisibilityTogglePosition.MidY, (_showTasksColumn) ? 90 : 270, _toggleChevronWidth, _toggleChevronHeight);
        }

        private bool _showTasksColumn => _currentTasksColumnWidth > 0;

        #endregion

        #region logicial method
        /// <summary>
        /// Zooms to fit at most 28 day columns, then scrolls so the date sits about a quarter of
        /// the columns from the left. Example: 700 free pixels with a threshold of 14 gives 28
        /// columns of 25 pixels and 7 leading days.
        /// </summary>
        public void MoveToDate(DateTime date)
        {
            // Dividing by threshold + 1 keeps each column wider than the weeks threshold, so
            // RefreshDatesGranularity ends in Days mode.
            var maxColumns = Math.Min((int)Math.Truncate((canvasView.CanvasSize.Width - _currentTasksColumnWidth) / (_weeksWidthThreshold + 1)), 28);
            var columnWidth = (canvasView.CanvasSize.Width - _currentTasksColumnWidth) / maxColumns;

            ChangeColumnsWidth(columnWidth - _columnWidth, canvasView.CanvasSize.Width / 2);

            var maxDaysToShow = (int)(0.25 * maxColumns);
            // Sets the offset so the column of date minus maxDaysToShow starts at the tasks column
            // edge plus one grid stroke, whatever the current offset is.
            var relativeRef = -(date.AddDays(-maxDaysToShow) - _startDate.Value).Days * _columnWidth + _gridPaint.StrokeWidth - _canvasOffsetX;
            MoveOffsetX(relativeRef);
            RefreshCanvas();
        }

        #endregion

        #region paints
        /// <summary>
        /// Fill drawn under the planned bar before its state-colored paint.
        /// </summary>
        private readonly SKPaint _expectedPeriodBackgroundPaint = new SKPaint
        {
            Color = Xamarin.Forms.Color.FromHex("#E9ECF8").ToSKColor()
        };
        private readonly SKPaint _tagFramePaint = new SKPaint
        {
            Color = SKColors.Black,
            IsAntialias = true,
            Style = SKPaintStyle.Stroke,
            StrokeWidth = 0.75f.ToPhysicalPixel()
        };
        /// <summary>
        /// Bar heights for groups and items, used to compute vertical margins inside a row.
        /// </summary>
        private readonly int _groupsHeight = ((double)11).ToPhysicalPixel();
        private readonly int _itemsHeight = ((double)30).ToPhysicalPixel();
        private readonly int _sectionsHeight = ((double)4).ToPhysicalPixel();
        private readonly int _itemsCornerRadius = ((double)6).ToPhysicalPixel();
        private readonly int _sectionsTicksHeight = ((double)8).ToPhysicalPixel();
        private readonly float _groupChevronHeight = 5f.ToPhysicalPixel();
        private readonly float _groupChevronWidth = 10f.ToPhysicalPixel();
        private readonly float _xMargin = 4f.ToPhysicalPixel();
        private readonly float _stateDotSize = 3f.ToPhysicalPixel();

        /// <summary>
        /// Cached wrapped label lines per item, cleared by RefreshItems.
        /// </summary>
        private Dictionary<GanttItemViewModel, List<string>> _ganttItemLabelLines = new Dictionary<GanttItemViewModel, List<string>>();
        /// <summary>
        /// Paints of this type are refreshed through AccentColorDependentSKPaint.RefreshInstances
        /// when AccentColor changes.
        /// </summary>
        private readonly AccentColorDependentSKPaint _accentColorDefaultPaint = new AccentColorDependentSKPaint() { IsAntialias = true };
        private readonly SKPaint _toggleChevronPaint = new SKPaint
        {
            Color = SKColors.White,
            IsAntialias = true,
            StrokeWidth = 1.5f.ToPhysicalPixel(),
            Style = SKPaintStyle.Stroke
        };
        private readonly AccentColorDependentSKPaint _itemLabelBoldPaint = new AccentColorDependentSKPaint()
        {
            IsAntialias = true,
            IsLinearText = true,
            TextSize = ((double)12).ToPhysicalPixel(),
            Typeface = SKTypeface.FromFamilyName(SKTypeface.Default.FamilyName, SKFontStyle.Bold)
        };

        private readonly SKPaint _itemLabelPaint = new SKPaint
        {
            Color = _gray2TextColor,
            IsAntialias = true,
            IsLinearText = true,
            TextSize = ((double)11).ToPhysicalPixel()
        };
        private readonly AccentColorDependentSKPaint _groupChevronPaint = new AccentColorDependentSKPaint()
        {
            IsAntialias = true,
            StrokeWidth = ((double)2).ToPhysicalPixel(),
            Style = SKPaintStyle.Stroke,
        };
        private readonly SKPaint _basicSeparatorLinePaint = new SKPaint
        {
            Color = SKColor.Parse("#9F9F9F"),
        };
        private readonly AccentColorDependentSKPaint _groupSeparatorLinePaint = new AccentColorDependentSKPaint
        {
            StrokeWidth = ((double)1).ToPhysicalPixel(),
            Style = SKPaintStyle.Stroke,
        };
        private readonly AccentColorDependentSKPaint _separatorPaint = new AccentColorDependentSKPaint
        {
            StrokeWidth = ((double)2).ToPhysicalPixel(),
            IsAntialias = true
        };

        /// <summary>
        /// Height of the dates header. Rows start below it and the grid is drawn from it downward.
        /// </summary>
        private readonly int _datesRowHeight = ((double)68).ToPhysicalPixel();
        private readonly SKPaint _notWorkingDayPaint = new SKPaint
        {
            Color = SKColor.Parse("#d6d6d6"),
            IsAntialias = true,
        };
        private readonly SKPaint _monthsTextPaint = new SKPaint
        {
            Color = SKColors.White,
            IsAntialias = true,
            IsLinearText = true,
            TextSize = ((double)12).ToPhysicalPixel()
        };
        private readonly SKPaint _weeksPaint = new SKPaint
        {
            Color = SKColor.Parse("#fafafa"),
            IsAntialias = true,
        };
        private readonly SKPaint _weeksDaysTextPaint = new SKPaint
        {
            Color = _grayTextColor,
            IsLinearText = true,
            TextSize = ((double)11).ToPhysicalPixel(),
            FakeBoldText = true,
        };

        /// <summary>
        /// Accent-derived paints with different Luminosity values for the days band, grid and
        /// reference marks.
        /// </summary>
        private readonly AccentColorDependentSKPaint _daysPaint = new AccentColorDependentSKPaint()
        {
            Luminosity = 0.37
        };
        private readonly AccentColorDependentSKPaint _referenceLinesPaint = new AccentColorDependentSKPaint()
        {
            Luminosity = 0.2,
            StrokeWidth = 1.25f.ToPhysicalPixel(),
        };
        private readonly AccentColorDependentSKPaint _referenceBackgroundPaint = new AccentColorDependentSKPaint()
        {
            Luminosity = 0.2,
            Alpha = 0.3,
        };
        private readonly SKPaint _todayLinePaint = new SKPaint
        {
            Color = SKColors.Red,
            StrokeWidth = 1.25f.ToPhysicalPixel(),
            Style = SKPaintStyle.StrokeAndFill,
        };
        private readonly float _todayLineHeadRadius = 2f.ToPhysicalPixel();
        /// <summary>
        /// Column widths where granularity switches. RefreshColumnWidth also uses them as the
        /// preset widths for Weeks and Months.
        /// </summary>
        private float _weeksWidthThreshold = 14f.ToPhysicalPixel();
        private float _monthsWidthThreshold = 3.6f.ToPhysicalPixel();
        private readonly float _toggleDimension = 30f.ToPhysicalPixel();
        private readonly float _toggleMargins = 8f.ToPhysicalPixel();
        private readonly float _toggleCornerRadius = 3f.ToPhysicalPixel();
        private readonly float _toggleChevronHeight = 10f.ToPhysicalPixel();
        private readonly float _toggleChevronWidth = 5f.ToPhysicalPixel();
        private readonly float _focusTodayButtonMargin = ((double)30).ToPhysicalPixel();
        private readonly float _focusTodayButtonRadius = ((double)20).ToPhysicalPixel();
        private readonly int _tagsHeight = ((double)14).ToPhysicalPixel();
        private readonly int _tagsWidth = ((double)30).ToPhysicalPixel();
        private readonly int _tagsXMarginFromBloc = ((double)4).ToPhysicalPixel();
        private readonly SKPaint _tagContourPaint = new SKPaint
        {
            Color = SKColors.White,
            Style = SKPaintStyle.Stroke,
            StrokeWidth = ((double)1).ToPhysicalPixel()
        };
        private readonly SKPaint _tagsTextPaint = new SKPaint()
        {
            IsAntialias = true,
            IsLinearText = true,
            TextSize = ((double)6).ToPhysicalPixel(),
            FakeBoldText = true,
            TextAlign = SKTextAlign.Center
        };
        private readonly FontAwesomeSKPaint _todoLateTagPaint = new FontAwesomeSKPaint()
        {
            IsLinearText = true,
            Color = _delayColor,
            TextSize = ((double)16).ToPhysicalPixel(),
            TextAlign = SKTextAlign.Center,
            IsAntialias = true
        };

        private readonly SKPaint _todoLateTagBackgroundPaint = new SKPaint()
        {
            Color = SKColors.White,
            IsAntialias = true,
            Style = SKPaintStyle.Fill
        };

        private readonly FontAwesomeSKPaint _lateTagAwesomePaint = new FontAwesomeSKPaint()
        {
            IsLinearText = true,
            Color = SKColors.White,
            TextSize = ((double)8).ToPhysicalPixel(),
            TextAlign = SKTextAlign.Center,
            IsAntialias = true
        };

        private readonly FontAwesomeSKPaint _doneCheckTagPaint = new FontAwesomeSKPaint()
        {
            IsLinearText = true,
            Color = SKColors.White,
            TextSize = ((double)10).ToPhysicalPixel(),
            TextAlign = SKTextAlign.Center,
            IsAntialias = true
        };

        private static readonly SKColor _grayTextColor = SKColor.Parse("#7d7d7d");
        private static readonly SKColor _gray2TextColor = SKColor.Parse("#303030");
        private static readonly SKColor _delayColor = SKColor.Parse("#dc3545");
        private readonly AccentColorDependentSKPaint _gridPaint = new AccentColorDependentSKPaint()
        {
            Luminosity = 0.37,
            IsAntialias = true,
            StrokeWidth = ((double)1).ToPhysicalPixel(),
        };
        private readonly SKPaint _whiteBackgroundPaint = new SKPaint()
        {
            Color = SKColors.White
        };
        private readonly SKPaint _liteGridPaint = new SKPaint()
        {
            Color = SKColor.Parse("#F2F2F2")
        };
        /// <summary>
        /// Width of the tasks column when shown.
        /// </summary>
        private readonly float _tasksColumnWidth = 250f.ToPhysicalPixel();
        private readonly float _rowHeight = 44f.ToPhysicalPixel();
        /// <summary>
        /// Bounds that ChangeColumnsWidth holds the zoomed column width to.
        /// </summary>
        private readonly float _minColumnWidth = 1.5f.ToPhysicalPixel();
        private readonly float _maxColumnWidth = 110f.ToPhysicalPixel();
        private static readonly float _defaultColumnWidth = 28f.ToPhysicalPixel();
        /// <summary>
        /// Current day-column width in pixels, set by zooming, by MoveToDate and by granularity
        /// presets.
        /// </summary>
        private float _columnWidth = _defaultColumnWidth;
        /// <summary>
        /// Hit-test data rebuilt on every paint and read by the touch handler between paints.
        /// </summary>
        private Dictionary<GanttItemViewModel, List<SKRect>> _visibleItemsLocations = new Dictionary<GanttItemViewModel, List<SKRect>>();
        private Dictionary<INode<GanttItemViewModel>, float> _visibleRowsInfo = new Dictionary<INode<GanttItemViewModel>, float>();
        private Dictionary<ITree<GanttItemViewModel>, float> _visibleGroupsClickableWidth = new Dictionary<ITree<GanttItemViewModel>, float>();
        #endregion
        #region local time variables

        /// <summary>
        /// Fixed when the control is built, so the today line doesn't move past midnight while the
        /// control is alive.
        /// </summary>
        private readonly DateTime _todayDate = DateTools.LocalTodayAtMidnightUtc();
        private PublicHolidayBase _holidayChecker = DateTools.GetHolidayChecker();

        /// <summary>
        /// (date, x) pairs where a month, week or year starts in view, refilled by DrawColumns each
        /// paint.
        /// </summary>
        private List<Tuple<DateTime, float>> _visibleMonths = new List<Tuple<DateTime, float>>();
        private List<Tuple<DateTime, float>> _visibleWeeks = new List<Tuple<DateTime, float>>();
        private List<Tuple<DateTime, float>> _visibleYears = new List<Tuple<DateTime, float>>();
        #endregion 

        #region touch vars 
        /// <summary>
        /// Smallest last drag step, in pixels, that starts inertia after release.
        /// </summary>
        private readonly float _inertiaThreshold = ((double)4).ToPhysicalPixel();
        /// <summary>
        /// Distance a finger must move from its press point before dragging starts, so small
        /// jitters still count as taps.
        /// </summary>
        private readonly float _moveThreshold = ((double)2).ToPhysicalPixel();
        /// <summary>
        /// Current position of each finger by touch id.
        /// </summary>
        private Dictionary<long, SKPoint> _touches = new Dictionary<long, SKPoint>();
        private bool _moveThresholdPassed;
        private float _initTouchX;
        private float _initTouchY;
        private bool _canMove = true;
        private float _lastXDelta;
        private float _lastYDelta;
        /// <summary>
        /// Previous summed finger distance. 0 means no baseline yet, so the first pinch move only
        /// records a value.
        /// </summary>
        private float _lastMultiTouchDistance;
        /// <summary>
        /// Whether this gesture panned. A release that panned starts inertia instead of being
        /// treated as a tap.
        /// </summary>
        private bool _moved;
        #endregion
        #region lifecycle

        private void RefreshAccentColorDependantPaints()
        {
            AccentColorDependentSKPaint.RefreshInstances(this);
        }

        private void RefreshFontAwesomePaints()
        {
            FontAwesomeSKPaint.RefreshInstances(this);
        }

        public SKTypeface GetFontAwesomeTypeface()
        {
            return _fontAwesomeLightTypeface;
        }
        #endregion


        #region Event Listeners
        /// <summary>
        /// Clears the hit-test data, then draws nothing until rows and a start date exist. Each
        /// layer covers the previous one: grid, header, bars, tasks column, corner blank, divider,
        /// toggle. DrawColumns must come first because the header reads the lists it fills.
        /// </summary>
        private void canvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            e.Surface.Canvas.Clear();

            _visibleItemsLocations.Clear();
            _visibleRowsInfo.Clear();
            _visibleGroupsClickableWidth.Clear();

            if (_items != null && _startDate.HasValue)
            {
                if (_tasksColumnVisibilityTogglePosition.Width == 0)
                {
                    SetTasksColumnVisibilityTogglePosition();
                }
                // On a canvas resize the toggle is placed again and the vertical offset
                // re-clamped, because the scrollable overflow depends on canvas height.
                if (_canvasHeightForToogleLocation != canvasView.CanvasSize.Height)
                {
                    SetTasksColumnVisibilityTogglePosition();
                    MoveOffsetY(0);
                }

                DrawColumns(e.Surface.Canvas);

                DrawDates(e.Surface.Canvas);

                DrawItems(e.Surface.Canvas);

                DrawLabels(e.Surface.Canvas);

                // Blanks the corner above the tasks column so no header content shows there.
                e.Surface.Canvas.DrawRect(0, 0, _currentTasksColumnWidth - 1, _datesRowHeight - 1, _whiteBackgroundPaint);
                e.Surface.Canvas.DrawLine(_currentTasksColumnWidth, 0, _currentTasksColumnWidth, canvasView.CanvasSize.Height, _separatorPaint);
                DrawTasksColumnToggle(e.Surface.Canvas);
            }
        }

        /// <summary>
        /// Touch state machine. Pressed records fingers. Moved pinches, pans or waits for the move
        /// threshold. Released starts inertia after a pan or handles a tap. The canvas repaints
        /// after every event for a tracked finger.
        /// </summary>
        private void canvasView_Touch(object sender, SKTouchEventArgs e)
        {
            e.Handled = true;

            if (e.ActionType == SKTouchAction.Pressed)
            {
                // The gesture's origin comes from the first finger only, which also decides
                // whether it began in the chart area.
                if (_touchesCount == 0)
                {
                    _initTouchX = e.Location.X;
                    _initTouchY = e.Location.Y;
                }

                if (!_touches.ContainsKey(e.Id))
                {
                    _touches.Add(e.Id, e.Location);
                }
                _moved = false;
                // A second finger turns off panning and tapping. ClearTouch turns them back on
                // only when all fingers are up, so the end of a pinch isn't read as a pan or a
                // tap.
                _canMove = _touchesCount < 2;
            }

#pragma warning disable IDE0010 // Add missing cases
            if (_touches.ContainsKey(e.Id))
            {
                if (e.ActionType == SKTouchAction.Moved)
                {
                    _touches[e.Id] = e.Location;
                    var chartsArea = _initTouchX > _currentTasksColumnWidth;
                    // A pinch zooms only when the gesture began right of the tasks column.
                    if (_touchesCount > 1 && chartsArea)
                    {
                        var distance = GetTouchesDistance();
                        if (distance != _lastMultiTouchDistance && _lastMultiTouchDistance != 0)
                        {
                            // Width changes by an eighth of the change in finger distance.
                            // Example: fingers spread by 80 more pixels, so columns grow by 10,
                            // anchored at the fingers' center.
                            var delta = (distance - _lastMultiTouchDistance) / 8;
                            ChangeColumnsWidth(delta, GetTouchesXCenter());
                        }
                        _lastMultiTouchDistance = distance;
                    }
                    else if (_moveThresholdPassed && _canMove)
                    {
                        // Drags that begin in the tasks column scroll vertically only.
                        var deltaX = chartsArea ? e.Location.X - _initTouchX : 0;
                        var deltaY = e.Location.Y - _initTouchY;

                        _lastXDelta = deltaX;
                        _lastYDelta = deltaY;

                        // The origin moves to the current point after each step, so the next delta
                        // is incremental.
                        _initTouchX = chartsArea ? e.Location.X : _initTouchX;
                        _initTouchY = e.Location.Y;

                        MoveOffsetX(deltaX);
                        MoveOffsetY(deltaY);

                        _moved = true;
                    }
                    else if (!_moveThresholdPassed)
                    {
                        _moveThresholdPassed = _moveThreshold <= Math.Abs(_initTouchX - e.Location.X) || _moveThreshold <= Math.Abs(_initTouchY - e.Location.Y);
                    }
                }

                if (e.ActionType == SKTouchAction.Released)
                {
                    if (_moved)
                    {
                        // Both inertia tasks start without awaiting and keep moving the offsets in
                        // the background.
                        XInertia();
                        YInertia();
                    }
                    else if (_canMove)
                    {
                        // Tap priority: the toggle button, then a row in the tasks column, then a
                        // bar in the chart.
                        if (CheckTasksColumnVisibilityToggleTouch(e.Location.X, e.Location.Y))
                        {
                            SwitchTasksColumnVisibility();
                        }
                        else
                        {
                            var lineNode = GetTouchedLineNode(e.Location.X, e.Location.Y);
                            if (lineNode != null)
                            {
                                if (lineNode is Tree<GanttItemViewModel> treeNode)
                                {
                                    if (IsGroupToggleClicked(treeNode, e.Location.X))
                                    {
                                        treeNode.IsOpen = !treeNode.IsOpen;
                                        // Rebuilding the rows after a fold changes the row count,
                                        // so the vertical offset is re-clamped.
                                        RefreshItems();
                                        // Unfold or fold 
                                        MoveOffsetY(0);
                                    }
                                }
                                else if (lineNode.Data != null)
                                {
                                    if (lineNode.Data.ClickCommand != null && lineNode.Data.ClickCommand.CanExecute(null))
                                    {
                                        // Tapping a leaf's label scrolls the chart to the item
                                        // instead of running its command. It still requires the
                                        // command to be executable.
                                        GoToItem(lineNode.Data);
                                    }
                                }
                            }
                            else
                            {
                                var clickedItem = GetTouchedItem(e.Location.X, e.Location.Y);
                                if (clickedItem != null && clickedItem.ClickCommand != null && clickedItem.ClickCommand.CanExecute(null))
                                {
                                    var lateIndicatorX = GetReferenceDateXPosition();
                                    // A tap on the overdue marker in the reference column scrolls
                                    // to the item. Any other tap on the item runs its
                                    // ClickCommand.
                                    if (clickedItem.IsTodoLate(ReferenceDate) && lateIndicatorX <= e.Location.X && e.Location.X <= lateIndicatorX + _columnWidth)
                                    {
                                        GoToItem(clickedItem);
                                    }
                                    else
                                    {
                                        clickedItem.ClickCommand.Execute(null);
                                    }
                                }
                            }
                        }
                    }
                    ClearTouch(e.Id);
                }
                if (e.ActionType == SKTouchAction.Cancelled || e.ActionType == SKTouchAction.Exited)
                {
                    ClearTouch(e.Id);
                }

                RefreshCanvas();
            }
#pragma warning restore IDE0010 // Add missing cases
        }
        #endregion

        #region touch methods 

        /// <summary>
        /// Scrolls to the earlier of the planned start (the start date for groups) and the real
        /// start. Only items drawn in the last paint count. Items that aren't groups need
        /// ExpectedStartDate set.
        /// </summary>
        private void GoToItem(GanttItemViewModel item)
        {
            if (_visibleItemsLocations.ContainsKey(item))
            {
                var stateStartDate = item is GanttGroupViewModel ? item.StartDate.Value : item.ExpectedStartDate.Value;
                var startDate = item.StartDate.HasValue ? item.StartDate.Value : DateTime.MaxValue;
                var referenceDate = stateStartDate < startDate ? stateStartDate : startDate;
                MoveToDate(referenceDate);
            }
        }

        private bool CheckTasksColumnVisibilityToggleTouch(float touchX, float touchY)
        {
            return _tasksColumnVisibilityTogglePosition.Contains(touchX, touchY);
        }

        #region scaling 

        /// <summary>
        /// Sum of horizontal and vertical gaps between the first two tracked fingers, not
        /// straight-line distance. Example: (10,10) and (40,50) give 30 + 40 = 70.
        /// </summary>
        private float GetTouchesDistance()
        {
            if (_touchesCount > 1)
            {
                var p1 = _touches.ElementAtOrDefault(0).Value;
                var p2 = _touches.ElementAtOrDefault(1).Value;

                var leftPoint = (p1.X < p2.X) ? p1 : p2;
                var rightPoint = (p1.X < p2.X) ? p2 : p1;

                var topPoint = (p1.Y < p2.Y) ? p1 : p2;
                var bottomPoint = (p1.Y < p2.Y) ? p2 : p1;

                return rightPoint.X - leftPoint.X + bottomPoint.Y - topPoint.Y;
            }

            return 0;
        }

        /// <summary>
        /// Uses touch ids 0 and 1 specifically. When either is missing, the result is 0 and zooming
        /// anchors at the left edge.
        /// </summary>
        private float GetTouchesXCenter()
        {
            if (_touchesCount > 1 && _touches.ContainsKey(0) && _touches.ContainsKey(1))
            {
                var leftPoint = (_touches[0].X < _touches[1].X) ? _touches[0] : _touches[1];
                var rightPoint = (_touches[0].X < _touches[1].X) ? _touches[1] : _touches[0];

                return rightPoint.X - (rightPoint.X - leftPoint.X) / 2;
            }

            return 0;
        }

        /// <summary>
        /// Clamps the new width between the minimum and maximum, then shifts the offset so the date
        /// under the anchor stays put. Example: offset 0, no column, anchor 280, width 28 gives 10
        /// columns; widening by 2 shifts by -20, and 10 × 30 - 20 = 280. Granularity follows the
        /// new width.
        /// </summary>
        private void ChangeColumnsWidth(float delta, float touchesXCenter)
        {

            var newColumnWidth = Math.Min(Math.Max(_columnWidth + delta, _minColumnWidth), _maxColumnWidth);
            var columnWidthDelta = newColumnWidth - _columnWidth;

            if (columnWidthDelta != 0)
            {
                var moveX = (_canvasOffsetX - touchesXCenter + _currentTasksColumnWidth) / _columnWidth * columnWidthDelta;
                MoveOffsetX(moveX);
            }
            _columnWidth = newColumnWidth;

            RefreshDatesGranularity();
        }

        /// <summary>
        /// Removes a finger. At most one finger left resets the pinch baseline; no fingers left
        /// re-arms the move threshold and allows panning again.
        /// </summary>
        private void ClearTouch(long touchId)
        {
            _touches.Remove(touchId);
            if (_touchesCount <= 1)
            {
                _lastMultiTouchDistance = 0;
            }

            if (_touchesCount == 0)
            {
                _moveThresholdPassed = false;
            }
            _canMove = _touchesCount == 0;
        }

        #endregion

        /// <summary>
        /// Returns the first item whose recorded rectangle contains the point, in dictionary
        /// enumeration order, or null.
        /// </summary>
        private GanttItemViewModel GetTouchedItem(float touchX, float touchY)
        {
            foreach (var item in _visibleItemsLocations)
            {
                foreach (var rect in item.Value)
                {
                    if (rect.Contains(touchX, touchY))
                    {
                        return item.Key;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only inside the tasks column and below the header. It picks the last recorded row whose
        /// top is at or above the touch, which relies on rows being stored top to bottom. With no
        /// match, the default key is null.
        /// </summary>
        private INode<GanttItemViewModel> GetTouchedLineNode(float touchX, float touchY)
        {
            if (touchX <= _currentTasksColumnWidth && touchY >= _datesRowHeight)
            {
                return _visibleRowsInfo.Where(row => row.Value <= touchY).LastOrDefault().Key;
            }
            return null;
        }

        /// <summary>
        /// The stored value is compared against absolute touch x, so taps left of that x on the
        /// group row count.
        /// </summary>
        private bool IsGroupToggleClicked(ITree<GanttItemViewModel> group, float touchX)
        {
            return _visibleGroupsClickableWidth[group] > touchX;
        }

        #endregion

        /// <summary>
        /// Horizontal scrolling has no limits.
        /// </summary>
        private void MoveOffsetX(float delta)
        {
            _canvasOffsetX += delta;
        }

        private void MoveOffsetY(float delta)
        {
            // compute visible height overflows
            var maxToggleFacultativeHeight = _datesRowHeight + _toggleDimension + 2 * _toggleMargins;
            // Scrollable overflow includes the header and room for the toggle, so the last row can
            // scroll above the button. Example: 20 rows of 44 plus 68 plus 46 is 994; on an
            // 800-pixel canvas the offset stays within [-194, 0]. Content shorter than the canvas
            // pins the offset to 0.
            var maxOverflow = (_items?.Count ?? 0) * _rowHeight + maxToggleFacultativeHeight - canvasView.CanvasSize.Height;
            _canvasOffsetY = Math.Min(Math.Max(_canvasOffsetY + delta, -maxOverflow), 0);
        }

        #region inertia management

        private async Task XInertia()
        {
            await Inertia(_lastXDelta, MoveOffsetX);
        }

        private async Task YInertia()
        {
            await Inertia(_lastYDelta, MoveOffsetY);
        }

        /// <summary>
        /// Repeats the last drag step, dividing it by 1.1 and truncating to an integer every 5 ms,
        /// until it reaches 0. Example: 12 gives steps 12, 10, 9, ..., 1, which is eleven moves.
        /// Steps below the inertia threshold don't start it.
        /// </summary>
        private async Task Inertia(float delta, Action<float> moveDelegate)
        {
            if (Math.Abs(delta) >= _inertiaThreshold)
            {
                float inertiaMoveDistance = delta;
                while (Math.Abs(inertiaMoveDistance) > 0)
                {
                    moveDelegate.Invoke(inertiaMoveDistance);
                    inertiaMoveDistance = (int)(inertiaMoveDistance / 1.1f);
                    RefreshCanvas();
                    await Task.Delay(5);
                }
            }
        }
        #endregion

        /// <summary>
        /// Queues the invalidation on the main thread, so callers on any thread, including inertia
        /// continuations, can ask for a repaint. The null check covers calls made before canvasView
        /// exists.
        /// </summary>
        private void RefreshCanvas()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                canvasView?.InvalidateSurface();
            });
        }

        /// <summary>
        /// Public refresh: rebuilds rows without moving the start date, queues a repaint, and
        /// re-clamps the vertical offset because the row count may have shrunk.
        /// </summary>
        public void Refresh()
        {
            RefreshItems();
            RefreshCanvas();
            MoveOffsetY(0);
        }
    }
}
