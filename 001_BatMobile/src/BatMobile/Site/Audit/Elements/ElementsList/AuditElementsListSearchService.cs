using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.SDK.Controls.DataList;
using BatMobile.SDK.Search;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.ElementsList
{
    public static class AuditElementsListSearchService
    {
        private static async Task<List<AuditElementItemViewModel>> FilterListOnSearch(List<AuditElementItemViewModel> items, IEnumerable<DataListColumn> columns, string filterValue)
        {
            List<AuditElementItemViewModel> ret = new List<AuditElementItemViewModel>();
            // Runs on a worker thread so long lists do not block the UI; ret is only read after
            // the await.
            await Task.Run(() =>
            {
                foreach (var column in columns)
                {
                    // An item matching in several columns is added once per matching column, so
                    // duplicates are expected here.
                    ret.AddRange(SearchService.FilterList(filterValue, items, aeivm => column.GetValueToString(aeivm)));
                }
                // Removes those duplicates; the result keeps the order of first match, column by
                // column.
                ret = ret.Distinct().ToList();
            });
            return ret;
        }

        /// <summary>
        /// Run an async task to do the search and returns a list
        /// </summary>
        /// <param name="source">List of items to search in</param>
        /// <param name="searchWord">Word to search</param>
        /// <param name="columns">Columns in where perform the search</param>
        /// <returns>A Task resulting in a list of AuditElementItemViewModel matching the search.</returns>
        public static async Task<List<AuditElementItemViewModel>> FilterListWithSearchWordAsync(IEnumerable<AuditElementItemViewModel> source, string searchWord, IEnumerable<DataListColumn> columns)
        {
            // Only an exactly empty word skips the search and returns a copy of the source; a null
            // word throws here.
            return searchWord.Equals("") ? source.ToList() : await FilterListOnSearch(source.ToList(), columns, searchWord);
        }
    }
}
