/*
 * Sorts and text-searches the reserve items of a parent list view model, keeping the sort state on
 * the column view models of its columns template and on the separate state column. The class never
 * holds the item list: it reads items through the getItems delegate and pushes results through the
 * update delegate. SortColumn moves one column to its next sort state, resets every other column
 * and re-sorts the current items. FilterSearch rebuilds the list from the parent's filters, clears
 * old highlights, searches the visible columns on a worker thread, marks matched fields and
 * numbers, and then reapplies whichever column is still sorted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolbeRia.Forms.Core.Fields;
using BatMobile.Site.Reserve.Item;
using System.Linq;
using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.SDK.Search;

namespace BatMobile.Site.Reserve.ReservesList
{
    public class ReservesListSortSearchViewModel
    {
        #region fields
        private ReservesListViewModelBase _reservesListViewModel;
        private readonly Action<IEnumerable<ReserveItemViewModel>> _updateAction;
        private readonly Func<IEnumerable<ReserveItemViewModel>> _getItemsAction;
        #endregion fields

        #region properties

        public IEnumerable<ReservesListColumnViewModel> Columns => _reservesListViewModel.ColumnsTemplate.Columns;

        public ReservesListColumnViewModel StateViewModel => _reservesListViewModel.ColumnsTemplate.StateColumnViewModel;

        /// <summary>
        /// Both flags are recomputed on each read from the regular columns plus the state column.
        /// </summary>
        public bool IsFiltering => GetAllColumns().Any(c => c.IsFiltered);

        public bool IsSorting => GetAllColumns().Any(c => c.IsSorted);
        #endregion properties

        #region methods

        public ReservesListSortSearchViewModel(
            ReservesListViewModelBase viewModel, 
            Func<IEnumerable<ReserveItemViewModel>> getItems, 
            Action<IEnumerable<ReserveItemViewModel>> updateFunction)
        {
            _reservesListViewModel = viewModel;
            _getItemsAction = getItems;
            _updateAction = updateFunction;
        }

        

        /// <summary>
        /// Reads the current items, sorts them by one field and hands the result to the update
        /// delegate in a single pass.
        /// </summary>
        private void SortReservesList(ReservesListColumnSortState sortState, IField field)
        {
            var itemsList = _getItemsAction().ToList();
            var sortedList = SortList(itemsList, sortState, field);
            _updateAction(sortedList);
        }

        public IEnumerable<ReservesListColumnViewModel> GetAllColumns()
        {
            // The state column goes last, so ApplySortToList checks it only after every regular
            // column.
            return Columns.Append(_reservesListViewModel.ColumnsTemplate.StateColumnViewModel);
        }

        public List<ReserveItemViewModel> SortList(
            IEnumerable<ReserveItemViewModel> reserves,
            ReservesListColumnSortState sortState,
            IField field)
        {
            // OrderBy extracts each item's key once, so the helper lookup runs once per item
            // rather than once per comparison.
            Func<ReserveItemViewModel, string> propertySelector = r =>
                ReserveValueHelperFactory.GetHelper(field).ValueToSort(r.Model);
            // Sorting has a side effect: the column that owns the field is flagged as sorted here.
            GetColumn(field.Id).IsSorted = true;
            var sorted = new List<ReserveItemViewModel>();
            // Callers only pass ASCENDING or DESCENDING here, because SortColumn always sets one
            // of them and ApplySortToList skips NONE.
            switch (sortState)
            {
                case ReservesListColumnSortState.ASCENDING:
                    sorted = reserves.
                        OrderBy(x => propertySelector(x)).
                        ThenBy(x => x.Number).
                        ToList();
                    break;
                // Ties are broken by ascending Number in both directions, so equal keys keep a
                // stable order when the sort flips.
                case ReservesListColumnSortState.DESCENDING:
                    sorted = reserves.
                        OrderByDescending(x => propertySelector(x)).
                        ThenBy(x => x.Number).
                        ToList();
                    break;
            }
            return sorted;
        }

        public async Task<IEnumerable<ReserveItemViewModel>> ApplySortAndSearchAsync(
            IEnumerable<ReserveItemViewModel> reserves,
            string searchWord)
        {
            // Copying lets the list be reassigned without touching the caller's sequence, but the
            // items are shared, so the cleared highlights show on the caller's items too.
            var copyList = new List<ReserveItemViewModel>(reserves);
            foreach (var item in copyList)
            {
                item.HighlightedFields.Clear();
                item.IsNumberHighlighted = false;
            }
            // An empty search word keeps every item and only clears highlights before sorting.
            if (!searchWord.Equals(""))
                copyList = await FilterListOnSearchAsync(copyList, searchWord);
            copyList = ApplySortToList(copyList).ToList();
            return copyList;
        }

        public void SortColumn(string columnId)
        {
            var currentColumn = GetColumn(columnId);
            // Only one column stays sorted: every other column goes back to NONE before the chosen
            // one advances.
            foreach (var column in GetAllColumns())
            {
                if (column.ColumnID != columnId)
                {
                    column.SortState = ReservesListColumnSortState.NONE;
                    column.IsSorted = false;
                }
            }
            // Clicking cycles NONE to ASCENDING, ASCENDING to DESCENDING, then DESCENDING back to
            // ASCENDING, so a column never returns to unsorted this way.
            switch (currentColumn.SortState)
            {
                case ReservesListColumnSortState.NONE:
                    currentColumn.SortState = ReservesListColumnSortState.ASCENDING;
                    break;
                case ReservesListColumnSortState.ASCENDING:
                    currentColumn.SortState = ReservesListColumnSortState.DESCENDING;
                    break;
                case ReservesListColumnSortState.DESCENDING:
                    currentColumn.SortState = ReservesListColumnSortState.ASCENDING;
                    break;
            }
            currentColumn.IsSorted = true;
            SortReservesList(currentColumn.SortState, currentColumn.Field);
        }

        public async Task<List<ReserveItemViewModel>> FilterSearch(string searchWord)
        {
            _reservesListViewModel.IsLoading = true;
            // Each search starts again from all available reserves, so removing search text brings
            // back every item that passes the filters.
            var reserveItemViewModels = _reservesListViewModel.ReservesFiltersService.ApplyFiltersToReserves(
                _reservesListViewModel.AllReservesAvailable,
                _reservesListViewModel.FiltersVM.Filters).ToList();
            reserveItemViewModels = (await ApplySortAndSearchAsync(reserveItemViewModels, searchWord)).ToList();
            _updateAction(reserveItemViewModels);
            _reservesListViewModel.IsLoading = false;
            return reserveItemViewModels;
        }

        public async Task<List<ReserveItemViewModel>> FilterListOnSearchAsync(List<ReserveItemViewModel> items, string searchWord)
        {
            // Only the fields of visible regular columns are searched; the state column is left
            // out.
            return await FilterListOnSearch(items,
                Columns.Where(col => col.IsVisible).Select(col => col.Field).ToList(),
                searchWord);
        }
        public ReservesListColumnViewModel GetColumn(string columnId)
        {
            // Returns null for an unknown id, but throws for a null or empty one.
            if (!string.IsNullOrEmpty(columnId))
            {
                return GetAllColumns().FirstOrDefault(c => string.Equals(c.ColumnID, columnId));
            }
            else
            {
                throw new ArgumentException("the columnID should be not null and not empty");
            }
        }

        public IEnumerable<ReserveItemViewModel> ApplySortToList(IEnumerable<ReserveItemViewModel> reserves)
        {
            // The first column not in NONE decides the order; SortColumn keeps at most one such
            // column.
            foreach (var item in GetAllColumns())
            {
                if (item.SortState != ReservesListColumnSortState.NONE)
                {
                    return SortList(reserves, item.SortState, item.Field);
                }
            }
            return reserves;
        }

        public async Task<List<ReserveItemViewModel>> FilterListOnSearch(
            List<ReserveItemViewModel> items,
            IEnumerable<IField> fields,
            string filterValue)
        {
            var requested = new List<ReserveItemViewModel>();

            // The loop body runs on a thread-pool thread and writes to the items' highlight state
            // there.
            await Task.Run(() => 
            {
                foreach (var field in fields)
                {
                    var filteredList = SearchService.FilterList<ReserveItemViewModel>(filterValue, items,
                        r => ReserveValueHelperFactory.GetHelper(field).ValueToString(r.Model));
                    filteredList.ForEach(item => item.HighlightedFields.Add(field));
                    // An item that matches several fields gets each of those fields highlighted
                    // but is added only once; matches keep the order of the fields.
                    requested.AddRange(filteredList.Where(r => !requested.Contains(r)));
                }
                foreach (var item in items)
                {
                    // The number is matched with a case-sensitive substring test, and an item may
                    // already be listed from a field match, which the Distinct call below removes.
                    if (item.NumberPresentation.Contains(filterValue))
                    {
                        item.IsNumberHighlighted = true;
                        requested.Add(item);
                    }
                }
                requested = requested.Distinct().ToList();
            });
            return requested;
        }
        /// <summary>
        /// Releases every regular column and then the state column.
        /// </summary>
        public void Unload()
        {
            foreach (var column in Columns)
            {
                column.Unload();
            }
            StateViewModel.Unload();
        }
        #endregion methods
    }
}
