/*
 * Draws a stacked column chart of CategorizedItem counts with OxyPlot inside a Xamarin.Forms view,
 * and reports touches back to the page. Binding Items to a collection that raises change
 * notifications subscribes to it and builds the six column series against it. From then on, each
 * collection change rebuilds the distinct label list, recomputes both axes and redraws. Average
 * and ShowAverage feed a separate path that only swaps the dashed average annotation and redraws
 * without re-reading data. Touch handlers raise IsPanningChanged around a gesture and, on release,
 * pass the item under the finger to ColumnTouchedCommand.
 */
using BatMobile.Site.Reserve;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarChart : ContentView
    {
        // - Columns
        private readonly double minimumColumns = (Device.Idiom == TargetIdiom.Tablet ? 10 : 5);

        /// <summary>
        /// Upper bound on columns shown at once: 15 on phones, 20 on tablets. minimumColumns is the
        /// matching padding floor (5 or 10) applied in RefreshChartData.
        /// </summary>
        private readonly double maximumColumns = (Device.Idiom == TargetIdiom.Tablet ? 20 : 15);

        /// <summary>
        /// Axis labels longer than this many characters are cut by Tools.Truncate before display.
        /// </summary>
        private const int MaxLabelLength = 20;
        
        // - Bindable properties
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title),
            typeof(string),
            typeof(BarChart),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(
            nameof(IsLoading),
            typeof(bool),
            typeof(BarChart),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// Only a value implementing INotifyCollectionChanged triggers series creation in
        /// OnItemsChanged; any other enumerable is stored but draws nothing.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
            nameof(Items),
            typeof(IEnumerable<CategorizedItem>),
            typeof(BarChart),
            defaultBindingMode: BindingMode.OneWay,
            defaultValue: null,
            propertyChanged: OnItemsChanged);
        public static readonly BindableProperty ColumnTouchedCommandProperty = BindableProperty.Create(
            nameof(ColumnTouchedCommand),
            typeof(ICommand),
            typeof(BarChart),
            defaultBindingMode: BindingMode.OneWay,
            defaultValue: null);
        /// <summary>
        /// A new value only moves the dashed average line via UpdateAverage and leaves the series
        /// data alone.
        /// </summary>
        public static readonly BindableProperty AverageProperty = BindableProperty.Create(
            nameof(Average),
            typeof(double),
            typeof(BarChart),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnAverageChanged,
            defaultValue: 0.0);

        // - Other members
        private IEnumerable<string> _labels = new List<string>();
        /// <summary>
        /// Plain auto-property with no change notification of its own, which is why
        /// SwitchShowAverage raises OnPropertyChanged itself.
        /// </summary>
        public bool ShowAverage { get; set; } = true;

        // - Events
        public event EventHandler<PanEventArgs> IsPanningChanged;


        // - Bindable properties getters/setters
        public ICommand ColumnTouchedCommand
        {
            get => (ICommand)GetValue(ColumnTouchedCommandProperty);
            set => SetValue(ColumnTouchedCommandProperty, value);
        }
        public IEnumerable<CategorizedItem> Items
        {
            get => (IEnumerable<CategorizedItem>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }
        public double Average
        {
            get => (double)GetValue(AverageProperty);
            set => SetValue(AverageProperty, value);
        }

        // - Commands
        public Command SwitchShowAverageCommand { get; private set; }

        //Bindable properties computed getters
        public string AverageLabel => $"{Wording.Business.average}{Wording.Skeleton.colon}{Average}";

        /// <summary>
        /// The command is assigned before InitializeComponent because its setter raises no change
        /// notification, so XAML bindings must find it already set when they first resolve.
        /// </summary>
        public BarChart()
        {
            //Init command
            SwitchShowAverageCommand = new Command(SwitchShowAverage);

            //Init Xaml
            InitializeComponent();
        }

        // - Bindable properties observers
        private static void OnAverageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BarChart barchart)
                barchart.UpdateAverage();
        }
        private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BarChart barchart)
            {
                //Observe items
                if (newValue is INotifyCollectionChanged ncc)
                {
                    ncc.CollectionChanged += barchart.ItemsChanged;

                    //Initial creation
                    barchart.CreateSeries();
                    // Series are bound to the new collection first, then a synthetic Reset runs
                    // ItemsChanged so labels and axes are computed at once rather than on the
                    // first real change.
                    barchart.ItemsChanged(ncc, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
                //Remove observe
                if (oldValue is INotifyCollectionChanged oncc)
                {
                    // Unsubscribing stops a replaced collection from refreshing this chart later.
                    oncc.CollectionChanged -= barchart.ItemsChanged;
                }
            }
        }


        // - Commands logics
        private void SwitchShowAverage()
        {
            ShowAverage = !ShowAverage;
            OnPropertyChanged(nameof(ShowAverage));
            // Redraws the annotation right away so the toggle is visible without any data change.
            UpdateAverage();
        }


        // - Events handler
        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //Unique labels
            _labels = Items.Select(i => i.Label).Distinct().ToList();
            //Force Chart update
            RefreshChartData();
        }

        // - Chart data management and display
        private void RefreshChartData()
        {
            // When Items is null, the axes and chart are left as they were.
            if (Items != null)
            {
                //Update all axis
                XAxis.Labels.Clear();
                // Each distinct label becomes one category slot, in first-seen order, since
                // Distinct keeps first occurrences.
                XAxis.Labels.AddRange(_labels.Select(l => Tools.Truncate(l, MaxLabelLength)));
                // With more labels than maximumColumns, the visible range ends at index
                // maximumColumns - 1. For example, 18 labels on a phone give Maximum 14 and show
                // 15 columns, while AbsoluteMaximum below still spans all 18.
                if (XAxis.Labels.Count > maximumColumns)
                    XAxis.Maximum = maximumColumns - 1;

                // Pads with blank categories so a few items do not stretch into very wide columns:
                // 3 labels on a phone become 5, two of them empty.
                while (XAxis.Labels.Count < minimumColumns)
                {
                    XAxis.Labels.Add(string.Empty);
                }
                // Columns sit centred on integer category indices with width 1, so the half-unit
                // offsets keep the first and last column fully inside the limits; 5 labels give a
                // range of -0.5 to 4.5.
                XAxis.AbsoluteMinimum = -0.5;
                XAxis.AbsoluteMaximum = XAxis.Labels.Count - 0.5;

                // Skipped for an empty collection, where Max would throw; YAxis.Maximum then keeps
                // its previous value.
                if (Items.Any())
                {
                    var max = Items.Max(item => item.TotalCount);
                    // 15% headroom above the tallest total leaves room for the total label drawn
                    // on top; a maximum of 40 sets the axis to 46.
                    var margin = max * 1.15;
                    YAxis.Maximum = margin;
                }

                // Resets zoom and pan so the view is recomputed from the limits just set.
                plotModel.ResetAllAxes();

                // Passes updateData true so the series re-read their ItemsSource.
                RefreshChart();
            }
        }

        // - Event hanlders
        private void Chart_TouchDelta(object sender, OxyTouchEventArgs e)
        {
            // Raised on every touch delta, not only the first, so listeners may receive it many
            // times per gesture.
            IsPanningChanged?.Invoke(this, new PanEventArgs(true));
        }


        private void Chart_TouchCompleted(object sender, OxyTouchEventArgs e)
        {
            // Looks for a series with a drawn point within 100 screen units of the touch.
            var serie = plotModel.GetSeriesFromPoint(e.Position, 100);
            if (serie != null)
            {
                // Without interpolation the hit snaps to an actual column, whose Item is the bound
                // CategorizedItem.
                var result = serie.GetNearestPoint(e.Position, false);
                var item = result?.Item as CategorizedItem;
                if (item != null)
                {
                    // The touched item is passed to both CanExecute and Execute, and nothing runs
                    // when no command is bound.
                    if (ColumnTouchedCommand != null && ColumnTouchedCommand.CanExecute(item))
                    {
                        ColumnTouchedCommand.Execute(item);
                    }
                }
            }
            // Panning is reported as finished after every release, whether or not a column was
            // hit.
            IsPanningChanged?.Invoke(this, new PanEventArgs(false));
        }

        private void CreateSeries()
        {
            // Five visible series stack the per-state counts from bottom to top in list order,
            // each coloured by StateToColorConverter for the code passed to GetColor. The sixth is
            // invisible (zero width, transparent) and carries TotalCount. Because it is stacked on
            // the others with its label at its base, it prints the total just above each visible
            // stack. Empty label formats keep the first five from drawing value text.
            var series = new List<ColumnSeries>
            {
                new ColumnSeries
                {
                    IsStacked = true,
                    FillColor = OxyColor.Parse(Site.Reserve.StateToColorConverter.GetColor(1)
                        .ToHex()),
                    ColumnWidth = 1,
                    StrokeThickness = 0,
                    StrokeColor = OxyColors.Transparent,
                    LabelFormatString = "",
                    ValueField = nameof(CategorizedItem.RaisedCount),
                    ItemsSource = this.Items
                },
                new ColumnSeries
                {
                    IsStacked = true,
                    FillColor = OxyColor.Parse(Site.Reserve.StateToColorConverter.GetColor(2)
                        .ToHex()),
                    ColumnWidth = 1,
                    StrokeThickness = 0,
                    StrokeColor = OxyColors.Transparent,
                    LabelFormatString = "",
                    ValueField = nameof(CategorizedItem.CorrectedCount),
                    ItemsSource = this.Items
                },
                new ColumnSeries
                {
                    IsStacked = true,
                    FillColor = OxyColor.Parse(Site.Reserve.StateToColorConverter.GetColor(3)
                        .ToHex()),
                    ColumnWidth = 1,
                    StrokeThickness = 0,
                    StrokeColor = OxyColors.Transparent,
                    LabelFormatString = "",
                    ValueField = nameof(CategorizedItem.ValidatedCount),
                    ItemsSource = this.Items
                },
                new ColumnSeries
                {
                    IsStacked = true,
                    FillColor = OxyColor.Parse(Site.Reserve.StateToColorConverter.GetColor(4)
                        .ToHex()),
                    ColumnWidth = 1,
                    StrokeThickness = 0,
                    StrokeColor = OxyColors.Transparent,
                    LabelFormatString = "",
                    ValueField = nameof(CategorizedItem.AbortedCount),
                    ItemsSource = this.Items
                },
                new ColumnSeries
                {
                    IsStacked = true,
                    FillColor = OxyColor.Parse(Site.Reserve.StateToColorConverter.GetColor(-1)
                        .ToHex()),
                    ColumnWidth = 1,
                    StrokeThickness = 0,
                    StrokeColor = OxyColors.Transparent,
                    LabelFormatString = "",
                    ValueField = nameof(CategorizedItem.PendingCount),
                    ItemsSource = this.Items
                },
                new ColumnSeries
                {
                    IsStacked = true,
                    FillColor = OxyColors.Transparent,
                    ColumnWidth = 0,
                    StrokeThickness = 0,
                    StrokeColor = OxyColors.Transparent,
                    LabelPlacement = LabelPlacement.Base,
                    LabelFormatString = "{0:0}",
                    ValueField = nameof(CategorizedItem.TotalCount),
                    ItemsSource = this.Items
                }
            };

            // Clearing first stops repeated calls, one per newly bound collection, from piling up
            // duplicate series.
            plotModel.Series.Clear();
            foreach (var serie in series)
            {
                plotModel.Series.Add(serie);
            }
        }

        public void UpdateAverage()
        {
            // AverageLabel is computed from Average, so bindings to it are refreshed here by hand.
            OnPropertyChanged(nameof(AverageLabel));

            // Every annotation is cleared, so the average line is the only annotation this chart
            // keeps.
            plotModel.Annotations.Clear();
            // The line is drawn only with two or more items; Count() enumerates the whole sequence
            // to check.
            if (ShowAverage && Items != null && Items.Count() > 1)
            {
                var averageLine = new LineAnnotation {
                    Color = OxyColors.DarkGray,
                    Y = Average,
                    Type = LineAnnotationType.Horizontal,
                    LineStyle = LineStyle.Dash,
                    StrokeThickness = 2
                };
                plotModel.Annotations.Add(averageLine);
            }

            // false redraws without re-reading series data, since only the annotation changed.
            plotModel.InvalidatePlot(false);
        }
        public void RefreshChart(bool updateData = true)
        {
            // The default of true makes OxyPlot re-read each series' ItemsSource; false gives a
            // pure redraw.
            plotModel.InvalidatePlot(updateData);
        }
    }
}
