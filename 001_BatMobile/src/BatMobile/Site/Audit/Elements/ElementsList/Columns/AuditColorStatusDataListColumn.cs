/*
 * A 10-pixel-wide, untitled column whose cell is a bare box coloured by the row's StatusColor
 * binding. Like other view columns, its action asks the list view model to filter on it.
 */
using BatMobile.SDK.Controls.DataList;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.ElementsList.Columns
{
    public class AuditColorStatusDataListColumn : AuditViewDataListColumn
    {
        public static string ColumnId => "AuditListColumn_ColorStatus";

        public override View Template
        {
            get
            {
                // Builds a new BoxView on every read of Template, so each cell gets its own view.
                var boxView = new BoxView();
                boxView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("StatusColor"));
                return boxView;
            }
        }

        public AuditColorStatusDataListColumn(AuditElementsListViewModel listVM)
            : base(
                ColumnId,
                string.Empty,
                listVM,
                new ColumnDefinition() { Width = new GridLength(10, GridUnitType.Absolute) }
            )
        {
        }
    }
}
