using BatMobile.Resources;
using BatMobile.SDK.Controls.DataList;
using BatMobile.Site.Audit.Elements.ViewModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.ElementsList.Columns
{
    public class AuditDataListColumn : DataListColumn
    {
        /// <summary>
        /// Filtered columns are tinted with the app colour lightened by 0.3, so an active filter
        /// stands out.
        /// </summary>
        protected static Color FilteredBackgroundColor => Colors.GetColor("AppColor").AddLuminosity(0.3);

        public const string NumberColumnId = "AuditListColumn_Number";
        public const string FormColumnId = "AuditListColumn_AuditForm";
        public const string TypeColumnId = "AuditListColumn_Type";
        public const string PlanColumnId = "AuditListColumn_Plan";
        public const string GroupColumnId = "AuditListColumn_Group";
        public const string MeasureColumnId = "AuditListColumn_Measure";
        public const string MeasureDoubleColumnId = "AuditListColumn_MeasureDouble";
        public const string CreationDateColumnId = "AuditListColumn_CreationDate";
        public const string IssuerNameColumnId = "AuditListColumn_IssuerName";
        public const string StateColumnId = "AuditListColumn_State";

        public AuditElementsListViewModel AuditElementsListViewModel { get; set; }

        /// <summary>
        /// A column of the audit elements list; its action filters the list on it. Without a definition the
        /// column takes a star width.
        /// </summary>
        public AuditDataListColumn(string id, string title, AuditElementsListViewModel auditElementsListViewModel, ColumnDefinition definition = null)
            : base(id, title, definition ?? new ColumnDefinition())
        {
            AuditElementsListViewModel = auditElementsListViewModel;
            Action = OnColumnAction;
        }

        private Task FilterColumnAsync(object context)
        {
            // With no list view model this returns a null Task, so awaiting it throws.
            return this.AuditElementsListViewModel?.FilterColumn(this, context);
        }

        public void SetBackground(bool isFiltered) => Background = isFiltered ? FilteredBackgroundColor : Color.Transparent;

        /// <summary>
        /// Sort and display values are looked up by column Id in per-item dictionaries; a missing
        /// key or another context type gives an empty string.
        /// </summary>
        public override object GetValueToSort(object context) => context is AuditElementListItemViewModel item && item.ValuesToSort.TryGetValue(Id, out var val) ? val : string.Empty;
        public override string GetValueToString(object context) => ListRow(context, AuditElementsListViewModel?.AuditElementsListSwitcher) is AuditElementListItemViewModel item && item.ValuesToString.TryGetValue(Id, out var val) ? val : string.Empty;

        /// <summary>
        /// The list's row of <paramref name="context"/>: the row itself, or for a plan's item (the plan searches with the
        /// list's columns) the row of the same element that <paramref name="switcher"/> carried from the list.
        /// </summary>
        internal static AuditElementListItemViewModel ListRow(object context, AuditElementsListSwitcher switcher) =>
            context as AuditElementListItemViewModel ?? switcher?.ListItemsVM.FirstOrDefault(row => row.Model.Id == (context as AuditElementItemViewModel)?.Model.Id);

        /// <summary>
        /// The secondary sort key is the item number, so rows with equal primary values keep a
        /// stable order; a non-item context sorts as 0.
        /// </summary>
        public override object GetValueToSortThenBy(object context) => (context as AuditElementListItemViewModel)?.Model.Number ?? 0;

        private async void OnColumnAction(DataListColumn dlc, object o)
        {
            await FilterColumnAsync(o);
        }
        }
}
