/*
 * Bundles a reserves sequence with the sort/search and filter view models used to process it. At
 * construction it captures whether filtering and sorting are active and stores the current search
 * text. These flags are plain properties, so later changes in the view models are not reflected
 * here.
 */
using System.Collections.Generic;
using BatMobile.Site.Reserve.Item;
using BatMobile.SDK.Controls.Filters;

using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.ReservesList
{
    public class ReservesListFilterBridge : ObservableObject
    {
        public ReservesListSortSearchViewModel SortSearchViewModel { get; set; }
        public FiltersViewModel FiltersVM { get; set; }
        public ReservesFiltersService ReservesFiltersService { get; set; }
        public IEnumerable<ReserveItemViewModel> Reserves { get; set; }
        public string SearchValue { get; set; }
        public bool IsFiltering { get; set; }
        public bool IsSorting { get; set; }

        public ReservesListFilterBridge(IEnumerable<ReserveItemViewModel> reserves, ReservesListSortSearchViewModel sortSearchViewModel, FiltersViewModel filtersVM, ReservesFiltersService reservesFiltersService, string searchValue)
        {
            Reserves = reserves;
            SortSearchViewModel = sortSearchViewModel;
            FiltersVM = filtersVM;
            ReservesFiltersService = reservesFiltersService;

            // Captured once here; after this, only ResetAllFilters changes the value.
            IsFiltering = FiltersVM.CanResetFilters;
            IsSorting = sortSearchViewModel.IsSorting;
            SearchValue = searchValue;
        }

        public void ResetAllFilters()
        {
            // The reset is delegated only when filters can be reset, but the local flag and search
            // text are cleared in every case.
            if (FiltersVM.CanResetFilters)
            {
                FiltersVM.ResetAllFilters();
            }

            IsFiltering = false;
            SearchValue = string.Empty;
        }
    }
}
