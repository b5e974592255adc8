/*
 * Base for a checkbox-list filter. Subclasses build item view models through CreateFilter and hand
 * them to InitFilterItems. InitFilterItems also stores a normalized copy of each label in a
 * parallel list, which SearchValue filters by index into VisibleFilterItems. Checking items,
 * directly or through SetAll, calls back into RefreshAllCheckedStatus. That method derives
 * AreAllChecked from the visible items, and AreAllChecked only writes back to the items when they
 * disagree with it. RefreshFilterItems re-fetches through GetDataAsync and merges by Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.Controls.Filters
{
    public abstract class FilterViewModelBase : ObservableObject
    {
        /// <summary>
        /// Index i holds the normalized label of _filterItems[i]. Every change to _filterItems must
        /// be followed by InitFilterItems to keep this alignment.
        /// </summary>
        private readonly List<string> _searchingFilterItems;
        private readonly List<FilterItemViewModel> _filterItems;
        private bool _areAllChecked;
        private bool _clickSelected;
        private string _searchValue;

        protected readonly string _filterId;

        protected bool _isLoading;
        public bool HasChanged { get; set; }
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        public bool ClickSelected
        {
            get => _clickSelected;
            set
            {
                _clickSelected = value;
                OnPropertyChanged(nameof(ClickSelected));
                ClickSelectedChanged?.Invoke(this, null);
            }
        }

        public FilterColumnVisibilityViewModel FilterVisibilityViewModel { get; set; }

        public ObservableCollectionExtended<FilterItemViewModel> VisibleFilterItems { get; set; }

        public Func<Task<IEnumerable<FilterItem>>> GetDataAsync { get; set; }

        public Func<object, string> GetSourceString { get; set; }

        public Func<object, Task<string>> GetSourceStringAsync { get; set; }

        /// <summary>
        /// Counts items hidden by the current search too, unlike AreAllChecked.
        /// </summary>
        public virtual bool IsFiltered => _filterItems?.Any(f => !f.IsChecked) == true;

        public string FilterId => _filterId;

        public bool IsLoaded { get; set; }

        public bool IsReloaded { get; set; }

        public bool IsEnabled { get; private set; }

        public string Title { get; private set; }

        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                // Normalized the same way as the labels in InitFilterItems, so matching compares
                // like with like. A null value stays null.
                var clearedSearchValue = value?.ToLower().RemoveDiacritics().Trim();
                if (!string.Equals(clearedSearchValue, _searchValue))
                {
                    _searchValue = clearedSearchValue;
                    OnPropertyChanged(nameof(SearchValue));
                    OnPropertyChanged(nameof(SearchValueNotEmpty));
                    UpdateValuesFromSearch();
                }
            }
        }
        public bool SearchValueNotEmpty => !string.IsNullOrEmpty(SearchValue);

        public bool AreAllChecked
        {
            get { return _areAllChecked; }
            set
            {
                if (value != _areAllChecked)
                {
                    _areAllChecked = value;
                    // The items are only pushed to the new value when they contradict it. Setting
                    // true while some item is unchecked checks them, and setting false while none
                    // is unchecked unchecks them. Values that come from RefreshAllCheckedStatus
                    // already agree, so they just notify.
                    if (_filterItems.Any(item => !item.IsChecked) == value)
                    {
                        SetAll(value);
                    }
                    OnPropertyChanged(nameof(AreAllChecked));
                    OnPropertyChanged(nameof(IsFiltered));
                }
            }
        }

        public virtual bool CanCheckAll => true;

        public virtual bool CanSearch => true;

        public virtual event EventHandler ClickSelectedChanged;

        public Command SwitchAllCheckedCommand { get; private set; }

        public Command ResetSearchCommand { get; set; }

        public Command ToggleVisibilityCommand { get; set; }

        public FilterViewModelBase(string filterId, string title, bool canBeHidden = true, bool isEnabled = true)
        {
            _filterId = filterId;
            _filterItems = new List<FilterItemViewModel>();
            _searchingFilterItems = new List<string>();
            VisibleFilterItems = new ObservableCollectionExtended<FilterItemViewModel>();
            FilterVisibilityViewModel = new FilterColumnVisibilityViewModel(_filterId, canBeHidden);
            SwitchAllCheckedCommand = new Command(() => SetAll(!AreAllChecked));
            ResetSearchCommand = new Command(ResetSearch);
            ToggleVisibilityCommand = new Command(ToggleVisibility);
            // _areAllChecked starts false and the item list is empty, so this only stores true and
            // notifies, with no SetAll.
            AreAllChecked = true;
            IsEnabled = isEnabled;
            Title = title;
        }

        private void ToggleVisibility()
        {
            FilterVisibilityViewModel.IsVisible = !FilterVisibilityViewModel.IsVisible;
        }

        private void ResetSearch()
        {
            SearchValue = string.Empty;
        }

        protected void UpdateValuesFromSearch()
        {
            VisibleFilterItems.Clear();
            // A blank search shows every item. Otherwise an item stays when its normalized label
            // contains the search text, found by the same index in the parallel list.
            VisibleFilterItems.AddRange(string.IsNullOrWhiteSpace(SearchValue) ? _filterItems : _filterItems.Where((_, index) => _searchingFilterItems.ElementAt(index).Contains(SearchValue)));
            // With no visible items, All returns true, so AreAllChecked becomes true.
            RefreshAllCheckedStatus();
        }

        /// <summary>
        /// Passed by subclasses as the callback of each item view model.
        /// </summary>
        protected void Item_ValueChanged()
        {
            RefreshAllCheckedStatus();
            HasChanged = true;
        }

        protected void InitFilterItems(IEnumerable<FilterItemViewModel> items)
        {
            _filterItems.Clear();
            _filterItems.AddRange(items);
            _searchingFilterItems.Clear();
            _searchingFilterItems.AddRange(_filterItems.Select(i => i.Label?.ToLower().RemoveDiacritics().Trim() ?? string.Empty));
            UpdateValuesFromSearch();
        }

        protected abstract FilterItemViewModel CreateFilter(FilterItem filterItem);

        public async Task RefreshFilterItems()
        {
            // Items are matched by Value, so existing view models keep their checked state.
            // Removed values are dropped, and new ones are appended at the end.
            var freshItems = await GetDataAsync();
            var currentItems = _filterItems.Select(i => i.Item).ToList();

            bool changed = false;

            foreach (var currentItem in currentItems)
            {
                if (freshItems.FirstOrDefault(i => i.Value.Equals(currentItem.Value)) is null)
                {
                    _filterItems.Remove(_filterItems.FirstOrDefault(f => (f.Item == currentItem)));
                    changed = true;
                }
            }

            foreach (var freshItem in freshItems)
            {
                if (currentItems.FirstOrDefault(i => i.Value.Equals(freshItem.Value)) is null)
                {
                    _filterItems.Add(CreateFilter(freshItem));
                    changed = true;
                }
            }

            if (changed)
            {
                // A copy is passed because InitFilterItems clears _filterItems before adding the
                // given items. This also rebuilds the search labels for the changed list.
                InitFilterItems(_filterItems.ToList());
            }
        }

        public void InitFilterWithSelectedValue(string value)
        {
            // Only items whose Value equals the given one stay checked. Each change fires the item
            // callback.
            _filterItems.ForEach(f => f.IsChecked = string.Equals(f.Value, value));
            RefreshAllCheckedStatus();
        }

        public void RefreshAllCheckedStatus()
        {
            AreAllChecked = VisibleFilterItems.All(item => item.IsChecked);
        }

        public void SetAll(bool value)
        {
            // Only the visible items change, so items hidden by a search keep their state.
            foreach (FilterItemViewModel item in VisibleFilterItems)
            {
                item.IsChecked = value;
            }
            AreAllChecked = value;
            HasChanged = true;
            // Setting this raises ClickSelectedChanged even when the value was already false.
            ClickSelected = false;
        }

        public IEnumerable<FilterItemViewModel> GetFilterItems()
        {
            // This is the internal list itself, so later loads and refreshes are seen through it.
            return _filterItems;
        }

        public virtual Task LoadVMAsync()
        {
            return Task.FromResult(true);
        }

        public virtual void Reset()
        {
            // The search is cleared first so every item is visible before SetAll checks them.
            ResetSearch();
            SetAll(true);
        }
    }
}
