/*
 * Holds the audit list's columns so the sort in effect can be found and applied to element items.
 * A column counts as sorted only if CanSort is true and its SortState is not None. GetSortedColumn
 * throws when no column qualifies, so callers check IsSorting first. SortSequence orders items by
 * the sorted column's value for each item's saved row, then by thenBy, and returns a materialized
 * list.
 */
using BatMobile.SDK.Controls.DataList;
using BatMobile.Site.Audit.Elements.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Site.Audit.Elements.ElementsList.Columns
{
    public class ColumnsInfos
    {
        public List<DataListColumn> Columns { get; set; }

        public bool IsSorting => Columns?.Where(c => c.CanSort).Select(c => c.SortState).Any(state => state != DataListColumnSortState.None) == true;

        public ColumnsInfos(IEnumerable<DataListColumn> columns)
        {
            this.Columns = new List<DataListColumn>(columns);
        }

        public DataListColumn GetSortedColumn()
        {
            return this.Columns.Where(c => c.CanSort).First(c => c.SortState != DataListColumnSortState.None);
        }

        public IEnumerable<AuditElementItemViewModel> SortSequence(IEnumerable<AuditElementItemViewModel> source, IEnumerable<AuditElementListItemViewModel> savedValues, Func<AuditElementItemViewModel, object> thenBy)
        {
            var column = GetSortedColumn();
            if (column.SortState == DataListColumnSortState.Ascending)
            {
                // Each item's saved row is found by matching model Id, and an item without one
                // passes null to GetValueToSort. Every key lookup scans savedValues from the
                // start.
                return source.OrderBy(x => column.GetValueToSort(savedValues.FirstOrDefault(sv => string.Equals(sv.Model.Id, x.Model.Id))))
                    .ThenBy(thenBy)
                    .ToList();
            }
            else
            {
                return source.OrderByDescending(x => column.GetValueToSort(savedValues.FirstOrDefault(sv => string.Equals(sv.Model.Id, x.Model.Id))))
                    .ThenBy(thenBy)
                    .ToList();
            }
        }

        public void ResetInfos()
        {
            Columns.ForEach(c => c.SortState = DataListColumnSortState.None);
        }
    }
}
