/*
 * Turns per-state defect counts, fetched through the supplied GetData delegate, into one chart bar
 * per label. RefreshData sets IsLoading, folds rows with an empty label into a single no-value
 * label placed first, groups rows by label into CategorizedItem entries with per-state counts and
 * a total, then replaces Items and recomputes the mean total. Format maps a chart axis index back
 * to a shortened bar label.
 */
using BatMobile.Database.Accessors;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using MoreLinq;
using Humanizer;
using BatMobile.Wording;
using BatMobile.Site.Reserve.Base;

namespace BatMobile.Dashboard
{
    public class PanEventArgs : EventArgs
    {
        public bool IsPanning;
        public PanEventArgs(bool isPanning)
        {
            IsPanning = isPanning;
        }
    }
    public class ColumnTouchedEventArgs : EventArgs
    {
        public string Value;
        public ColumnTouchedEventArgs(string value)
        {
            Value = value;
        }
    }


    public class BarChartViewModel : ObservableObject
    {
        #region Fields
        private bool _isLoading;
        private bool _showAverage;
        private double _average;
        protected string _noValueLabel;
        #endregion

        #region Properties
        public CategorizedItem SelectedColumn { get; set; }

        /// <summary>
        /// Must be set before RefreshData or LoadVMAsync runs, because RefreshData calls it
        /// directly.
        /// </summary>
        public Func<Task<IEnumerable<DefectsCountsItem>>> GetData { get; set; }
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        public bool ShowAverage
        {
            get => _showAverage;
            set
            {
                _showAverage = value;
                OnPropertyChanged(nameof(ShowAverage));
            }
        }
        public double Average
        {
            get => _average;
            set
            {
                _average = value;
                OnPropertyChanged(nameof(Average));
            }
        }
        public ObservableCollectionExtended<CategorizedItem> Items { get; set; }
        #endregion

        public BarChartViewModel(string noValueLabel = null, bool showAverage = true)
        {
            // A null argument falls back to the shared Business.noValue wording.
            _noValueLabel = noValueLabel ?? Business.noValue;
            ShowAverage = showAverage;
            Items = new ObservableCollectionExtended<CategorizedItem>();
        }
        #region Methods
        /// <summary>
        /// Builds one item per distinct label, keeping the order in which labels first appear, and
        /// takes its Id from the first row with that label.
        /// </summary>
        private List<CategorizedItem> CreateCategorizedItem(List<DefectsCountsItem> countsItems)
        {
            var list = new List<CategorizedItem>();
            CategorizedItem item;
            foreach (var countsItem in countsItems)
            {
                item = list.Find(cItem => cItem.Label == countsItem.Label);
                if (item == null)
                {
                    item = new CategorizedItem(countsItem.Label, countsItem.Id);
                    list.Add(item);
                }
                // State counts are assigned rather than added, so each label and state pair is
                // expected once; a state outside these five still adds to TotalCount.
                switch (countsItem.State)
                {
                    case (int)ReserveState.Raised:
                        item.RaisedCount = countsItem.Count;
                        break;
                    case (int)ReserveState.Corrected:
                        item.CorrectedCount = countsItem.Count;
                        break;
                    case (int)ReserveState.Validated:
                        item.ValidatedCount = countsItem.Count;
                        break;
                    case (int)ReserveState.Pending:
                        item.PendingCount = countsItem.Count;
                        break;
                    case (int)ReserveState.Aborted:
                        item.AbortedCount = countsItem.Count;
                        break;
                }
                item.TotalCount += countsItem.Count;
            }
            return list;
        }

        /// <summary>
        /// Mutates the list in place: rows with a null or empty label are relabelled with the
        /// no-value label, merged per state by summing Count, and moved to the front ordered by
        /// ItemOrder so the no-value bar comes first.
        /// </summary>
        private void FormatData(List<DefectsCountsItem> list)
        {
            var emptyList = list.Where(countItem => string.IsNullOrEmpty(countItem.Label)).ToList();
            list.RemoveAll(countItem => string.IsNullOrEmpty(countItem.Label));
            var countItems = new List<DefectsCountsItem>();
            foreach (var emptyItem in emptyList)
            {
                emptyItem.Label = _noValueLabel;
                var item = countItems.Find(countItem => countItem.Label == emptyItem.Label && countItem.State == emptyItem.State);
                if (item != null)
                {
                    item.Count += emptyItem.Count;
                }
                else
                {
                    // The first empty row for each state is reused as the merged row, so later
                    // rows add their Count onto it.
                    countItems.Add(emptyItem);
                }
            }
            list.InsertRange(0, countItems.OrderBy(countItem => countItem.ItemOrder));
        }

        private void ComputeAverage()
        {
            var count = this.Items.Count;
            var sum = 0d;
            this.Items.ForEach(item => sum += item.TotalCount);
            // Example: totals 5 and 4 give 9 / 2 = 4.5; with no items, 0 / 0 in double arithmetic
            // yields NaN.
            Average = Math.Round(sum / count, 1);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Example: rows (A, Raised, 3), (A, Validated, 2), ("", Raised, 1), (null, Raised, 4) give
        /// a no-value bar with Raised 5 and total 5, then A with Raised 3, Validated 2 and total 5,
        /// and an Average of 5.0.
        /// </summary>
        public async Task RefreshData()
        {
            IsLoading = true;
            var data = (await GetData()).ToList();
            FormatData(data);
            // Items is cleared only after the data has been fetched and formatted, so the chart
            // keeps its old bars while GetData is awaited.
            Items.Clear();
            Items.AddRange(CreateCategorizedItem(data));
            ComputeAverage();
            IsLoading = false;
        }

        /// <summary>
        /// The axis value is truncated to an int, and an index outside Items yields an empty label.
        /// </summary>
        public string Format(double index)
        {
            var max = 20;
            var item = Items.ElementAtOrDefault((int)index);
            if (item != null)
            {
                var strValue = item.Label.Trim();
                // Labels over 20 characters keep 17 characters plus "...", so a 25-character label
                // becomes exactly 20.
                if (strValue.Length > max)
                    strValue = strValue.Substring(0, max - 3) + "...";
                return strValue;
            }
            return string.Empty;
        }
        #endregion

        public async Task LoadVMAsync()
        {
            await RefreshData();
        }
    }
}
