/*
 * Keeps the inbox's current sort and search text and rebuilds the displayed pipeline list from
 * them. UpdateDisplayedPipelinesAsync copies the view model's AvailablePipelines and narrows them
 * by search when needed. It then applies the pipeline-level filters, sorts the result and hands it
 * back through UpdateDisplayedPipelines. UpdateSortAsync and UpdateSearchAsync first change state,
 * then call that rebuild. Each drop-down item built in the constructor triggers UpdateSortAsync
 * for its own sort, and the items' IsSelected flags are kept in step with Sort.
 */
using BatMobile.Export.Jobs;
using BatMobile.SDK.Controls.Filters.Filter;
using MoreLinq;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Export.Inbox
{
    public class ReportsInboxDisplayer : ObservableObject
    {
        private ReportsInboxViewModel _inboxViewModel;

        private ReportsInboxSort _sort;
        public ReportsInboxSort Sort
        {
            get => this._sort;

            set
            {
                this._sort = value;

                this.OnPropertyChanged("Sort");
                // SortLabel is computed from Sort, so bindings only refresh it if its change is
                // raised here as well.
                this.OnPropertyChanged("SortLabel");
            }
        }

        public string SortLabel => Sort.ValueToString();

        public Dictionary<ReportsInboxSort, DropDownItem> AvailableSorts { get; set; }

        private string _searchingWord;
        public string SearchingWord
        {
            get => _searchingWord;

            set
            {
                _searchingWord = value;

                this.OnPropertyChanged("SearchingWord");
                // IsSearching is derived from SearchingWord and has no setter, so its change must
                // be announced together with the word's.
                this.OnPropertyChanged("IsSearching");
            }
        }

        public bool IsSearching
        {
            // Only null or "" count as not searching; a whitespace-only word such as "  " makes
            // this true.
            get => !String.IsNullOrEmpty(SearchingWord);
        }

        public ReportsInboxDisplayer(ReportsInboxViewModel inboxVM)
        {
            _inboxViewModel = inboxVM;

            // Date is the starting sort, which is why the dictionary below pre-selects only the
            // Date item.
            this.Sort = ReportsInboxSort.Date;

            // One drop-down item per enum value, keyed by that value; each item's command calls
            // UpdateSortAsync with the sort it was built for.
            AvailableSorts = Enum
                .GetValues(typeof(ReportsInboxSort))
                .Cast<ReportsInboxSort>()
                .ToDictionary(
                    sort => sort,
                    sort => new DropDownItem(sort.ValueToString(), new MutexAsyncCommand(async () => await UpdateSortAsync(sort)), null) { IsSelected = sort == ReportsInboxSort.Date }
                );
        }

        protected async Task UpdateSortAsync(ReportsInboxSort sort)
        {
            // IsLoading is raised even when the chosen sort is already current; in that case
            // nothing else happens before it is cleared.
            _inboxViewModel.IsLoading = true;
            if (sort != Sort)
            {
                this.Sort = sort;
                // Every item is re-flagged, so exactly the item whose key equals the new Sort ends
                // up selected.
                AvailableSorts
                    .ForEach(kvp => kvp.Value.IsSelected = kvp.Key == Sort);

                await UpdateDisplayedPipelinesAsync();
            }
            _inboxViewModel.IsLoading = false;
        }

        protected List<ExportPipelineViewModelBase> SortPipelines(IEnumerable<ExportPipelineViewModelBase> pipelines)
        {
            // The key and the direction both come from the current Sort's extensions, so changing
            // Sort changes both.
            Func<ExportPipelineViewModelBase, object> keySelector = Sort.ToSortFunction();

            var orderedSortedPipelines = Sort.IsSortByDescending()
                ? pipelines.OrderByDescending(keySelector)
                : pipelines.OrderBy(keySelector);

            // Non-date sorts break ties by date, descending; a Date sort already orders by that
            // key and needs no tie-breaker.
            if (Sort != ReportsInboxSort.Date)
            {
                orderedSortedPipelines = orderedSortedPipelines.ThenByDescending(ReportsInboxSort.Date.ToSortFunction());
            }

            return orderedSortedPipelines.ToList();
        }


        /// <summary>
        /// Each pipeline decides for itself whether it matches through ApplySearch, which receives
        /// the force flag unchanged.
        /// </summary>
        protected List<ExportPipelineViewModelBase> SearchForPipelines(IEnumerable<ExportPipelineViewModelBase> pipelines, bool forceUpdateForSearch = false) => pipelines
             .Where(pipe => pipe.ApplySearch(forceUpdateForSearch))
             .ToList();

        public async Task UpdateSearchAsync(string newSearch)
        {
            // Identical text, or switching between null, empty and blank, returns without a
            // rebuild; e.g. going from "" to "  " leaves SearchingWord at "".
            if (string.Equals(this.SearchingWord, newSearch) || (String.IsNullOrWhiteSpace(newSearch) && String.IsNullOrWhiteSpace(this.SearchingWord)))
                return;

            this.SearchingWord = newSearch;
            // Forcing makes the search step run even when the new word is blank, so clearing a
            // search still makes every pipeline re-evaluate ApplySearch.
            await UpdateDisplayedPipelinesAsync(forceUpdateForSearch: true);
        }

        public async Task UpdateDisplayedPipelinesAsync(bool forceUpdateForSearch = false)
        {
            // Works on a copy, so later reassignments never touch the view model's
            // AvailablePipelines list.
            var pipelines = new List<ExportPipelineViewModelBase>(_inboxViewModel.AvailablePipelines);

            // With no search word and no force flag, the search step is skipped and all available
            // pipelines go on to filtering.
            if (forceUpdateForSearch || !string.IsNullOrWhiteSpace(this.SearchingWord))
            {
                pipelines = SearchForPipelines(pipelines, forceUpdateForSearch);
            }

            // Only filters whose ids belong to the pipeline category are applied here; format and
            // status filters act on jobs, not on this list.
            pipelines = pipelines
                .ApplyFiltersToElements(_inboxViewModel.FiltersService.GetFiltersByCategory(_inboxViewModel.FiltersManager.Filters, ReportsInboxFiltersService.PipelineFiltersCategory))
                .ToList();

            pipelines = SortPipelines(pipelines);

            _inboxViewModel.UpdateDisplayedPipelines(pipelines);

            // Visible jobs are refreshed after sort or filter rebuilds but not after search-driven
            // ones; the refresh walks the list set by UpdateDisplayedPipelines.
            if (!forceUpdateForSearch)
            {
                _inboxViewModel.Pipelines.ForEach(pipe => pipe.RefreshVisibleJobs());
            }
        }
    }
}
