/*
 * Keeps a checklist of string options for one dashboard filter and reports whether that filter
 * narrows the data. LoadVMAsync pulls options through the GetData delegate, which must be set
 * before loading if the filter is enabled. It wraps each option as a checked FilterStateViewModel
 * and subscribes to its change event. Any item change recomputes AreAllChecked and, once per
 * HasChanged cycle, raises ItemsHaveChanged. SetAll, SelectUniqueValue and SelectUniqueLabel
 * rewrite the items' check states and then bring AreAllChecked back in line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Filters;
using Xamarin.Forms;

namespace BatMobile.Dashboard
{
    public class DashboardStringFilterViewModel : DashboardFilterViewModel
    {
        #region Events

        public override event EventHandler ItemsHaveChanged;

        #endregion Events

        #region Properties

        public ObservableCollection<FilterStateViewModel> FilterItems { get; set; }
        public Func<Task<IEnumerable<FilterItem>>> GetData { get; set; }

        public Command SwitchAllCheckedCommand { get; private set; }
        public Command ResetFilterCommand { get; private set; }

        /// <summary>
        /// With no items AreAllChecked stays true, so an empty filter reports as unfiltered.
        /// </summary>
        public override bool IsFiltered => !AreAllChecked;

        private bool _areAllChecked;
        public bool AreAllChecked
        {
            get
            {
                return _areAllChecked;
            }
            set
            {
                if (value != _areAllChecked)
                {
                    _areAllChecked = value;
                    // Cascades to the items only when the flag disagrees with them: true while
                    // some item is unchecked, or false while all are checked. When
                    // RefreshAllCheckedStatus assigns the computed value the two agree, so nothing
                    // cascades. The nested SetAll assigns the same value again and stops at the
                    // equality check above.
                    if (FilterItems.Any(item => !item.IsChecked) == value)
                    {
                        SetAll(value);
                    }
                    OnPropertyChanged(nameof(AreAllChecked));
                    OnPropertyChanged(nameof(IsFiltered));
                }
            }
        }

        public Func<IEnumerable<FilterStateViewModel>, string> BuildFilterString { get; set; }

        #endregion Properties

        #region Constructor

        public DashboardStringFilterViewModel(string title, bool isEnabled = true)
            : base(title, isEnabled)
        {
            FilterItems = new ObservableCollection<FilterStateViewModel>();

            SwitchAllCheckedCommand = new Command(SwitchAllChecked);
            ResetFilterCommand = new Command(() => SetAll(true));

            AreAllChecked = true;
        }

        #endregion Constructor

        private void SwitchAllChecked()
        {
            SetAll(!AreAllChecked);
        }

        private void Item_IsCheckedChanged(object sender, EventArgs e)
        {
            RefreshAllCheckedStatus();
            // HasChanged latches, so the event fires on the first item change only, until
            // HasChanged is set back to false.
            if (!HasChanged)
            {
                HasChanged = true;
                ItemsHaveChanged?.Invoke(this, null);
            }
        }

        private void RefreshAllCheckedStatus()
        {
            AreAllChecked = FilterItems.All(item => item.IsChecked);
        }

        public void SetAll(bool value)
        {
            foreach (var item in FilterItems)
            {
                item.IsChecked = value;
            }
            AreAllChecked = value;
        }

        /// <summary>
        /// Checks items whose Value equals the argument and unchecks the rest. With no match, every
        /// item ends unchecked and AreAllChecked becomes false.
        /// </summary>
        public void SelectUniqueValue(string value)
        {
            foreach (var item in FilterItems)
            {
                if (item.Value == value)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
            RefreshAllCheckedStatus();
        }

        public void SelectUniqueLabel(string label)
        {
            // A null label is matched against Value instead, so only items whose Value is null end
            // up checked.
            if (label == null)
            {
                SelectUniqueValue(null);
            }
            else
            {
                foreach (var item in FilterItems)
                {
                    if (item.Label == label)
                    {
                        item.IsChecked = true;
                    }
                    else
                    {
                        item.IsChecked = false;
                    }
                }
            }

            RefreshAllCheckedStatus();
        }

        public override async Task LoadVMAsync()
        {
            IsLoading = true;

            // A disabled filter skips fetching but is still marked as loaded, and FilterItems is
            // left as it was.
            if (IsEnabled)
            {
                var items = await GetData();
                foreach (var item in items)
                {
                    // Copies label and value into a new FilterItem, and the wrapper starts
                    // checked.
                    var filter = new FilterStateViewModel(true, new FilterItem { Label = item.Label, Value = item.Value });
                    filter.IsCheckedChanged += Item_IsCheckedChanged;
                    FilterItems.Add(filter);
                }

                AreAllChecked = true;
            }

            IsLoaded = true;
            IsLoading = false;
        }
    }
}
