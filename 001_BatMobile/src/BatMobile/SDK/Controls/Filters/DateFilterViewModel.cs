/*
 * Backs a filter panel. FiltersViewModel holds a list of column filters, opens each one in a popup
 * drawer, and applies a quick filter when a column cell is tapped; DateFilterViewModel and
 * DateFilterItemViewModel provide a date-range filter. After a filter changes, the panel sets
 * HasChanged, re-queries ResetAllFiltersCommand's CanExecute and raises ActiveFiltersCount so
 * bound views refresh. LoadVM fills Filters and wires their visibility events, so it must run
 * before the panel is used. A date filter fetches its items and initial bounds once, keeps those
 * bounds as its unfiltered baseline, and fetches them again only after Reset.
 */
using BatMobile.Services;
using BatMobile.SDK.Controls.Filters.Filter;
using MoreLinq;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.Filters
{
    public class FiltersViewModel : ObservableObject
    {
        /// <summary>
        /// Raised with the FilterColumnVisibilityViewModel whose visibility changed as the sender
        /// and null event args.
        /// </summary>
        public event EventHandler VisibilityChanged;
        public ObservableCollectionExtended<FilterViewModelBase> Filters { get; set; }
        bool _hasChanged;
        public bool HasChanged
        {
            get => _hasChanged;
            set
            {
                _hasChanged = value;
                OnPropertyChanged(nameof(HasChanged));
            }
        }
        /// <summary>
        /// Both values are computed on each read, so bindings see new values only when the matching
        /// property-changed notification or ChangeCanExecute is raised.
        /// </summary>
        public bool CanResetFilters => Filters.Any(filter => filter.IsFiltered);
        public bool IsFiltering => Filters.Any(filter => filter.IsFiltered);
        public int ActiveFiltersCount => Filters.Count(filter => filter.IsFiltered);

        public Command ResetAllFiltersCommand { get; set; }
        public MutexAsyncCommand<FilterViewModelBase> OpenFilterCommand { get; private set; }

        public FiltersViewModel()
        {
            Filters = new ObservableCollectionExtended<FilterViewModelBase>();
            // The reset command is enabled only while at least one filter reports IsFiltered.
            ResetAllFiltersCommand = new Command(() => ResetAllFilters(), () => CanResetFilters);
            OpenFilterCommand = new MutexAsyncCommand<FilterViewModelBase>(OpenFilterDrawerAsync);
        }

        /// <summary>
        /// Holds the close handler of the drawer opened most recently, so OnFilterDrawerClosed can
        /// detach the same delegate it attached.
        /// </summary>
        WeakEventHandler<EventArgs> _drawerClosedHandler;

        /// <summary>
        /// Wraps the filter in a new drawer, subscribes to its close event, then awaits the popup
        /// push; the filter's changes are handled when the drawer closes, not here.
        /// </summary>
        private async Task OpenFilterDrawerAsync(FilterViewModelBase vm)
        {
            FilterDrawer filterDrawer = new FilterDrawer(vm);
            _drawerClosedHandler = new WeakEventHandler<EventArgs>(OnFilterDrawerClosed);
            filterDrawer.OnDrawerClosed += _drawerClosedHandler.Handler;
            await DisplayPopupService.Instance.PushPopupAsync(filterDrawer);
            return;
        }

        private void OnFilterDrawerClosed(object sender, EventArgs e)
        {
            var filterDrawer = sender as FilterDrawer;
            if (filterDrawer != null)
            {
                var vm = filterDrawer.BindingContext as FilterViewModelBase;
                if (vm != null)
                {
                    // Panel-level state is updated only when the filter reports a change made
                    // while its drawer was open.
                    if (vm.HasChanged)
                    {
                        // Clearing ClickSelected makes the next tap on this column select a value
                        // again instead of toggling the filter off.
                        vm.ClickSelected = false;
                        HasChanged = true;
                        ResetAllFiltersCommand.ChangeCanExecute();
                        OnPropertyChanged(nameof(ActiveFiltersCount));
                    }
                    // Detaches the handler so the closed drawer no longer calls back into this
                    // panel.
                    filterDrawer.OnDrawerClosed -= _drawerClosedHandler.Handler;
                }
            }
        }

        /// <summary>
        /// Runs the same refresh sequence as a drawer close that had changes.
        /// </summary>
        private void FiltersChangedFromPanel(object sender, EventArgs e)
        {
            HasChanged = true;
            ResetAllFiltersCommand.ChangeCanExecute();
            OnPropertyChanged(nameof(ActiveFiltersCount));
        }

        private void Item_IsVisibleChanged(object sender, EventArgs e)
        {
            var item = sender as FilterColumnVisibilityViewModel;
            if (item != null)
            {
                VisibilityChanged?.Invoke(item, null);
            }
        }

        /// <summary>
        /// Resets every filter, then marks the panel as changed even if no filter was active.
        /// </summary>
        public void ResetAllFilters()
        {
            Filters.ForEach(f => f.Reset());
            HasChanged = true;
            ResetAllFiltersCommand.ChangeCanExecute();
            OnPropertyChanged(nameof(ActiveFiltersCount));
        }

        /// <summary>
        /// Clears the change flag on the panel and on each filter, so later edits are measured from
        /// the current state.
        /// </summary>
        public void ResetHasChanged()
        {
            HasChanged = false;
            foreach (var f in Filters)
            {
                f.HasChanged = false;
            }
        }

        public void RefreshLoading()
        {
            Filters.ForEach(f => f.IsReloaded = false);
        }

        /// <summary>
        /// Appends to the existing filters rather than replacing them, then subscribes to the
        /// visibility event of every filter now in the collection.
        /// </summary>
        public void LoadVM(IEnumerable<FilterViewModelBase> filters)
        {
            Filters.AddRange(filters);
            foreach (var filter in Filters)
            {
                filter.FilterVisibilityViewModel.IsVisibleChanged += Item_IsVisibleChanged;
            }
        }

        /// <summary>
        /// Returns a list of the visibility models of enabled filters that can be hidden, built at
        /// call time.
        /// </summary>
        public IEnumerable<FilterColumnVisibilityViewModel> GetIndexedFilters()
        {
            return Filters.Where(f => f.IsEnabled)
                .Select(f => f.FilterVisibilityViewModel)
                .Where(f => f.CanBeHidden)
                .ToList();
        }

        /// <summary>
        /// Matches the title with exact, case-sensitive equality and resets only the first match;
        /// an unknown title does nothing.
        /// </summary>
        public void ResetFilter(string columnTitle)
        {
            var filter = Filters.FirstOrDefault(f => f.Title.Equals(columnTitle));
            if (filter != null)
            {
                filter.Reset();
            }
        }

        /// <summary>
        /// Toggles a quick filter from a tapped cell value. The first tap selects the value and
        /// sets ClickSelected; a second tap resets the filter. Returns the new ClickSelected, or
        /// false when no filter has the given id.
        /// </summary>
        public async Task<bool> FilterColumn(string columnId, string value)
        {
            var fVM = Filters.FirstOrDefault(f => string.Equals(f.FilterId, columnId));
            if (fVM != null)
            {
                await fVM.LoadVMAsync();
                if (fVM is StringFilterViewModel sfVM)
                {
                    // For the "EtatListId" column the cell value is matched against item values;
                    // for every other column it is matched against item labels.
                    FilterItemViewModel correspondingItem = columnId.Equals("EtatListId") ?
                    fVM.GetFilterItems().FirstOrDefault(item => string.Equals(item.Value, value)) :
                    fVM.GetFilterItems().FirstOrDefault(item => string.Equals(item.Label, value));
                    if (correspondingItem != null)
                    {
                        // When the value matches no item, ClickSelected is left as it was and no
                        // item changes.
                        if (!fVM.ClickSelected)
                        {
                            fVM.ClickSelected = true;
                            fVM.GetFilterItems().ForEach(f => f.SetIsChecked(f.Equals(correspondingItem)));
                        }
                        else
                        {
                            fVM.ClickSelected = false;
                            fVM.Reset();
                        }
                    }
                }
                else if (fVM is DateFilterViewModel dfVM)
                {
                    if (!dfVM.ClickSelected)
                    {
                        dfVM.ClickSelected = true;
                        // A value that parses as a date sets both bounds to the same instant and
                        // checks only the items flagged IsValueDate; otherwise the value is
                        // matched against item labels, or null against an item whose value is
                        // null.
                        if (DateTime.TryParse(value, out var dateValue))
                        {
                            // Toujours l'approche d'un timestamp
                            dfVM.FromDate = DateTime.SpecifyKind(dateValue, DateTimeKind.Utc);
                            // SpecifyKind only marks the parsed value as UTC and does not shift
                            // its clock time, so "2020-03-01" becomes 2020-03-01 00:00 UTC for
                            // both bounds.
                            dfVM.ToDate = DateTime.SpecifyKind(dateValue, DateTimeKind.Utc);
                            dfVM.GetFilterItems().ForEach(f => f.SetIsChecked((f as DateFilterItemViewModel)?.IsValueDate == true));
                        }
                        else
                        {
                            var correspondingItem = dfVM.GetFilterItems().FirstOrDefault(item => item.Label.Equals(value) || (value == null && item.Value == null));
                            if (correspondingItem != null)
                            {
                                dfVM.GetFilterItems().ForEach(f => f.SetIsChecked(f.Equals(correspondingItem)));
                            }
                        }
                    }
                    else
                    {
                        dfVM.ClickSelected = false;
                        dfVM.Reset();
                    }
                }
                else if (fVM is RangeFilterViewModel rfvm)
                {
                    if (!rfvm.ClickSelected)
                    {
                        rfvm.ClickSelected = true;
                        // Keeps the leading run of digits, commas and dots, so "12,5 kg" gives
                        // "12,5" for both bounds; a null value is matched as an empty string.
                        string pattern = @"^[0-9,.]*";
                        var match = System.Text.RegularExpressions.Regex.Match(value ?? string.Empty, pattern);
                        var matchValue = match.Value;
                        rfvm.FromValue = matchValue;
                        rfvm.ToValue = matchValue;
                    }
                    else
                    {
                        rfvm.ClickSelected = false;
                        rfvm.Reset();
                    }
                }

                // Runs for every filter type so the filter's checked state, the reset command and
                // the count match the new selection.
                fVM.RefreshAllCheckedStatus();
                ResetAllFiltersCommand.ChangeCanExecute();
                OnPropertyChanged(nameof(ActiveFiltersCount));
                return fVM.ClickSelected;
            }
            return false;
        }
    }


    /// <summary>
    /// Exposes the date-specific flags of the wrapped item; both properties cast Item to
    /// DateFilterItem.
    /// </summary>
    public class DateFilterItemViewModel : FilterItemViewModel
    {
        public bool IsValueDate => (Item as DateFilterItem).IsValueDate;

        public bool IsDefaultItem => (Item as DateFilterItem).IsDefaultItem;

        public DateFilterItemViewModel(DateFilterItem item, Action onValueChanged) : base(item, onValueChanged)
        {
        }
    }

    /// <summary>
    /// Keeps a from/to date pair that is always ordered: setting one bound past the other moves the
    /// other bound to match.
    /// </summary>
    public class DateFilterViewModel : FilterViewModelBase
    {
        public DateFilterViewModel(string filterId, string title, bool canBeHidden = true, bool isEnabled = true) : base(filterId, title, canBeHidden, isEnabled)
        {
        }

        /// <summary>
        /// Supplies the initial bounds; LoadVMAsync awaits it without a null check whenever the
        /// filter is enabled.
        /// </summary>
        public Func<Task<(DateTime? FromDate, DateTime? ToDate)>> GetDateDataAsync { get; set; }

        /// <summary>
        /// Bounds as they were after the last load, used by IsFiltered as the unfiltered baseline.
        /// </summary>
        protected DateTime? _loadedFromDate;
        protected DateTime? _loadedToDate;

        protected DateTime? _fromDate;
        public DateTime? FromDate
        {
            get => _fromDate;
            set
            {
                if (_fromDate != value)
                {
                    _fromDate = value;
                    OnPropertyChanged(nameof(FromDate));
                    OnPropertyChanged(nameof(IsFromDateVisible));
                    OnPropertyChanged(nameof(IsFiltered));
                    // Si on dépasse la limite on aligne automatiquement la valeur de fin
                    if (ToDate.HasValue && ToDate.Value < value)
                    {
                        // Setting FromDate to Jan 10 while ToDate is Jan 5 moves ToDate to Jan 10.
                        // The ToDate setter then finds FromDate already equal to it and stops,
                        // because the backing field was assigned before this check.
                        ToDate = value;
                    }
                    HasChanged = true;
                }
            }
        }

        protected DateTime? _toDate;
        public DateTime? ToDate
        {
            get => _toDate;
            set
            {
                if (_toDate != value)
                {
                    _toDate = value;
                    OnPropertyChanged(nameof(ToDate));
                    OnPropertyChanged(nameof(IsToDateVisible));
                    OnPropertyChanged(nameof(IsFiltered));

                    // Si on dépasse la limite on aligne automatiquement la valeur de début
                    if (FromDate.HasValue && FromDate.Value > value)
                    {
                        // Mirrors the FromDate clamp: setting ToDate to Jan 2 while FromDate is
                        // Jan 5 moves FromDate back to Jan 2.
                        FromDate = value;
                    }
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Because the default is null, a bound is shown whenever it holds a date.
        /// </summary>
        public DateTime? DefaultValue => null;

        public bool IsFromDateVisible => FromDate != DefaultValue;

        public bool IsToDateVisible => ToDate != DefaultValue;

        /// <summary>
        /// A bound counts as filtering only when it is set and differs from its loaded value: with
        /// a loaded from-date of Jan 1, choosing Jan 1 does not filter but choosing Jan 3 does.
        /// </summary>
        public override bool IsFiltered => base.IsFiltered || (IsFromDateVisible && FromDate != _loadedFromDate) || (IsToDateVisible && ToDate != _loadedToDate);

        public Command OpenPickerCommand { get; set; }
        public Command ResetFromCommand { get; set; }
        public Command ResetToCommand { get; set; }

        void Focus()
        {
        }

        /// <summary>
        /// Date filters wrap each item in a DateFilterItemViewModel and report item changes through
        /// Item_ValueChanged.
        /// </summary>
        protected override FilterItemViewModel CreateFilter(FilterItem filterItem)
        {
            return new DateFilterItemViewModel(filterItem as DateFilterItem, Item_ValueChanged);
        }

        /// <summary>
        /// Clears both bounds through their setters so the bindings are notified.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            FromDate = null;
            ToDate = null;
            // Clearing IsLoaded makes the next LoadVMAsync fetch the items and bounds again.
            IsLoaded = false;
            // The setters already set HasChanged when a bound changed; this also covers the case
            // where both bounds were already null.
            if (!HasChanged)
                HasChanged = true;
        }

        public override async Task LoadVMAsync()
        {
            // Loading happens once until Reset clears IsLoaded; later calls only clear IsLoading.
            if (!IsLoaded)
            {
                IsLoading = true;

                if (IsEnabled)
                {
                    var listVMs = new List<FilterItemViewModel>();
                    // Not mandatory (adds the Choose all line)
                    if (GetDataAsync != null)
                    {
                        var items = await GetDataAsync();
                        foreach (var item in items)
                        {
                            listVMs.Add(CreateFilter(item));
                        }
                    }
                    else
                    {
                        // Dirty catch to not display 'Choose all' while getting date from API
                        listVMs.Add(new DateFilterItemViewModel(new DateFilterItem(true) { IsValueDate = true }, Item_ValueChanged));
                    }

                    // Without GetDataAsync, a single IsValueDate item takes the place of the
                    // fetched list.
                    InitFilterItems(listVMs);

                    // Necessary
                    AreAllChecked = true;

                    // The loaded bounds are written to the backing fields directly, which skips
                    // the setters' clamping and HasChanged, so loading does not count as a user
                    // change. Notifications are raised by hand below.
                    var result = await GetDateDataAsync();

                    var fromDate = _loadedFromDate = _fromDate = result.FromDate;
                    var toDate = _loadedToDate = _toDate = result.ToDate;

                    OnPropertyChanged(nameof(FromDate));
                    OnPropertyChanged(nameof(ToDate));
                    OnPropertyChanged(nameof(IsToDateVisible));
                    OnPropertyChanged(nameof(IsFromDateVisible));
                }

                IsLoaded = true;
            }
            // Runs even when the filter was already loaded, so a caller-set IsLoading is always
            // cleared.
            IsLoading = false;
        }
    }
}
