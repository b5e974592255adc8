/*
 * A task-driven audit list column whose text is the list row's precomputed ValuesToString entry
 * under the column's Id. Through AuditDataListColumn.ListRow, a plan item is matched to the
 * Switcher's list row with the same model Id. Switcher must therefore be set before plan items can
 * get text, and an item with no matching row gets an empty string.
 */
using BatMobile.SDK.Controls.DataList;
using BatMobile.Site.Audit.Elements.ViewModel;
using System;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.ElementsList.Columns
{
    public class AuditTaskDataListColumn : TaskDataListColumn
    {
        public AuditTaskDataListColumn(string id, string title
            , Xamarin.Forms.ColumnDefinition columnDefinition
            , Func<object, Task<string>> taskGetter
            , Action<DataListColumn, object> action = null
            , bool canSort = true
            , bool canBeHidden = true
            ) : base(id, title, columnDefinition, taskGetter, action, canSort, canBeHidden)
        {
        }


        public override string GetValueToString(object context) => AuditDataListColumn.ListRow(context, Switcher) is AuditElementListItemViewModel item && item.ValuesToString.TryGetValue(Id, out var val) ? val : string.Empty;

        /// <summary>The list's switcher, whose rows give a plan's items their values.</summary>
        public AuditElementsListSwitcher Switcher { get; set; }
    }
}
