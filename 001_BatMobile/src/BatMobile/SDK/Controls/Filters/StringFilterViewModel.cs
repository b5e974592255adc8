/*
 * Filter over plain string values. LoadVMAsync fetches items through GetDataAsync and wraps each
 * in an item view model that reports changes to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Filters.Filter;

namespace BatMobile.SDK.Controls.Filters
{
    public class StringFilterViewModel : FilterViewModelBase
    {
        public StringFilterViewModel(string fieldId, string title, bool canBeHidden = true, bool isEnabled = true, bool isMultiselect = true) : base(fieldId, title, canBeHidden, isEnabled)
        {
            IsMultiselect = isMultiselect;
        }

        public bool IsMultiselect { get; }

        /// <summary>
        /// The FilterItem is copied into a new instance before it is wrapped.
        /// </summary>
        protected override FilterItemViewModel CreateFilter(FilterItem filterItem)
        {
            return new FilterItemViewModel(new FilterItem(filterItem.Label, filterItem.Value), Item_ValueChanged);
        }

        public override async Task LoadVMAsync()
        {
            await base.LoadVMAsync();
            // The first call loads the items, and both flags are then set true. A later call runs
            // again only after IsReloaded is reset to false by a caller, and then takes the merge
            // branch.
            if (!IsLoaded || !IsReloaded)
            {
                IsLoading = true;

                if (!IsLoaded)
                {
                    // A disabled filter fetches nothing but is still marked loaded.
                    if (IsEnabled)
                    {
                        var items = await GetDataAsync();
                        var listVMs = new List<FilterItemViewModel>();

                        foreach (var item in items)
                        {
                            listVMs.Add(CreateFilter(item));
                        }
                        InitFilterItems(listVMs);
                        AreAllChecked = true;
                    }
                }

                // This is false on the first load, because IsLoaded is only set after both
                // branches.
                if (IsLoaded && !IsReloaded)
                {
                    var items = await GetDataAsync();
                    var listVMs = new List<FilterItemViewModel>();

                    foreach (var item in items)
                    {
                        // Existing view models are reused by Value so their checked state
                        // survives. The new list follows the order of the fresh data, and values
                        // no longer returned are dropped.
                        var currentItem = GetFilterItems().FirstOrDefault(f => f.Value == item.Value);
                        if (currentItem != null)
                        {
                            listVMs.Add(currentItem);
                        }
                        else
                        {
                            listVMs.Add(CreateFilter(item));
                        }
                    }

                    InitFilterItems(listVMs);
                }

                IsLoaded = true;
                IsReloaded = true;
            }

            IsLoading = false;
        }
    }
}
