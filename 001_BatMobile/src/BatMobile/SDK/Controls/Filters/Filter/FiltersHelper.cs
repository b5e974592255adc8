/*
 * Filters a sequence of elements against a set of filter view models, either directly or through
 * an awaited per-element lookup. ComputeFilterFuncs first builds one string predicate per active
 * filter, keyed by that filter. For each element, each filter supplies the element's string, which
 * goes to that filter's predicate. An element is kept only when every predicate accepts it, so
 * filters combine with AND.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton.Utils;

namespace BatMobile.SDK.Controls.Filters.Filter
{
    public static class FiltersHelper
    {
        /// <summary>
        /// Returns true for an empty dictionary, and stops at the first predicate that rejects, so
        /// later filters' source strings are not fetched.
        /// </summary>
        private static bool IsElementFiltered<T>(T element, Dictionary<FilterViewModelBase, Func<string, bool>> filtersFuncs)
        {
            foreach (var filter in filtersFuncs)
            {
                var value = filter.Key.GetSourceString(element);
                if (!filter.Value(value))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same check as IsElementFiltered, but awaiting each source string; the element travels
        /// with its verdict so the caller can drop rejected ones after awaiting.
        /// </summary>
        private static async Task<(T result, bool passed)> IsElementFilteredAsync<T>(T element, Dictionary<FilterViewModelBase, Func<string, bool>> filtersFuncs)
        {
            foreach (var filter in filtersFuncs)
            {
                var value = await filter.Key.GetSourceStringAsync(element);
                if (!filter.Value(value))
                    return (element, false);
            }
            return (element, true);
        }

        private static Dictionary<FilterViewModelBase, Func<string, bool>> ComputeFilterFuncs(IEnumerable<FilterViewModelBase> filters)
        {
            var funcs = new Dictionary<FilterViewModelBase, Func<string, bool>>();

            // Filters whose IsFiltered is false get no predicate and so reject nothing, as do
            // filters of a type not matched below; the same instance listed twice makes
            // Dictionary.Add throw.
            foreach (var filter in filters.Where(f => f.IsFiltered))
            {
                switch (filter)
                {
                    case DateFilterViewModel dateFilter:
                        funcs.Add(dateFilter, value =>
                        {
                            // Checked items are read each time the predicate runs, unlike the
                            // string filter below, which captures them once.
                            var filterValues = dateFilter.GetFilterItems().Where(f => f.IsChecked).ToList();
                            var checkedFilterValues = filterValues.Where(f => (f as DateFilterItemViewModel)?.IsValueDate == false).Select(f => f.Value).ToList();

                            // Non-date checked items match by exact string equality; the date
                            // range below can only add matches, never remove them.
                            var result = checkedFilterValues.Contains(value);

                            var valueDateFilter = filterValues.FirstOrDefault(d => (d as DateFilterItemViewModel).IsValueDate);
                            if (valueDateFilter != null)
                            {
                                try
                                {
                                    // An unparseable value throws into the catch, leaving only the
                                    // exact-match result.
                                    var dateValue = DateTime.Parse(value);

                                    // A missing bound is open-ended; set bounds are cut to
                                    // midnight and the upper bound is compared by day, so a ToDate
                                    // of 5 March keeps all of 5 March.
                                    var fromDate = dateFilter.FromDate == null ? DateTime.MinValue : dateFilter.FromDate.Value.Date;
                                    var toDate = dateFilter.ToDate == null ? DateTime.MaxValue : dateFilter.ToDate.Value.Date;

                                    // The lower bound keeps the value's time: FromDate 3 March
                                    // 14:00 becomes 3 March 00:00, so a value at 3 March 09:00
                                    // passes.
                                    result |= dateValue >= fromDate && dateValue.Date <= toDate;
                                }
                                catch (Exception)
                                {
                                    // Nothing to do here
                                }
                            }

                            return result;
                        });
                        break;

                    case RangeFilterViewModel rangeFilter:
                        funcs.Add(rangeFilter, value =>
                        {
                            var validParse = double.TryParse(value, out var valueParsed) && !double.IsNaN(valueParsed);
                            var validFromValue = double.TryParse(rangeFilter.FromValue, out var fromValue) && !double.IsNaN(fromValue);
                            var validToValue = double.TryParse(rangeFilter.ToValue, out var toValue) && !double.IsNaN(toValue);

                            // Comparison is at two decimals: value "10.004" with FromValue "10"
                            // becomes 10.00 >= 10.00 and passes.
                            valueParsed = Math.Round(valueParsed, 2);
                            fromValue = Math.Round(fromValue, 2);
                            toValue = Math.Round(toValue, 2);

                            if (validParse)
                            {
                                // A blank or unparseable bound leaves that side open.
                                return (!validFromValue || valueParsed >= fromValue) && (!validToValue || valueParsed <= toValue);
                            }
                            else
                            {
                                // A non-numeric value passes only when there is no valid lower
                                // bound; the upper bound plays no part here.
                                return !validParse && !validFromValue;
                            }
                        });
                        break;

                    case StringFilterViewModel stringFilter:
                        // Checked values are captured when the predicates are built, so checking
                        // items later does not change this predicate.
                        var stringValues = stringFilter.GetFilterItems().Where(f => f.IsChecked).Select(f => f.Value).ToList();
                        funcs.Add(stringFilter, value => stringValues.Contains(value));
                        break;

                }
            }

            return funcs;
        }

        public static IEnumerable<T> ApplyFiltersToElements<T>(this IEnumerable<T> elements, IEnumerable<FilterViewModelBase> filters)
        {
            var filtersFuncs = ComputeFilterFuncs(filters);

            // ToList runs every predicate now rather than on later enumeration.
            return elements
                .Select(element => (element, result: IsElementFiltered(element, filtersFuncs)))
                .Where(r => r.result)
                .Select(r => r.element)
                .ToList();
        }

        public static async Task<IEnumerable<T>> ApplyFiltersToElementsAsync<T>(IEnumerable<T> source, IEnumerable<FilterViewModelBase> filters)
        {
            var filtersFuncs = ComputeFilterFuncs(filters);

            var computedElements = await source.SelectAsync(r => IsElementFilteredAsync(r, filtersFuncs));

            return computedElements.Where(r => r.passed == true)
                .Select(r => r.result)
                .ToList();
        }

    }
}
