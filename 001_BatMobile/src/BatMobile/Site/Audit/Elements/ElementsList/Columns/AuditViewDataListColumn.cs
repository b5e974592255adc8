/*
 * Base for audit list columns rendered as views, whose action filters the list on the tapped
 * column through the list view model. The view model is assigned after Action is set; this works
 * because the lambda reads it only when run. A null view model makes the action do nothing.
 */
using BatMobile.SDK.Controls.DataList;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.ElementsList.Columns
{
    public abstract class AuditViewDataListColumn : ViewDataListColumn
    {
        public AuditElementsListViewModel AuditElementsListViewModel { get; set; }

        protected AuditViewDataListColumn(string id, string title, AuditElementsListViewModel listVM, ColumnDefinition definition)
            : base(id, title, definition, null, false, false)
        {
            Action = async (dlc, o) => await FilterColumnAsync(o);
            this.AuditElementsListViewModel = listVM;
        }

        private async Task FilterColumnAsync(object context)
        {
            if (this.AuditElementsListViewModel != null)
                await this.AuditElementsListViewModel.FilterColumn(this, context);
        }
    }
}
