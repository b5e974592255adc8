/*
 * Gives the check list view a preview data context when it is built: a design-time context made
 * from the application container supplies a grid junction for a selected grid, and the view then
 * wires its cell sizes, item clicks and selection to that grid's view model.
 */
using System.Threading.Tasks;
using BatMobile.Services.Robot;
using BatMobile.Site.GrillesCotation.Pages;
using SolbeRia.XForms.SDK.Controls.Lists;
using SolbeRia.XForms.SDK.Controls.Lists.VirtualizingScrollView;
using Xamarin.Forms;
using SolbeRia.Annotations.DesignTimeDataContext;
using BatMobile.Site.GrillesCotation.Junction;

namespace BatMobile.Site.GrillesCotation.View
{
    public partial class CheckListPage : ContentView
    {
        public CheckListPage()
        {
            InitializeComponent();
            var d = new DesignTimeDataContext((IDependencyResolver) App.Instance.Container);
            var context =
                d.PushObject<GridCotationJunctionManager>
                (x => x.GetGridCotationJunction(null, BDD.GetAccess()), null);

            var vmgdc = new BienViewModel();
            var vm = vmgdc.SelectedGrilleChantier;
            DesignTimeDataContext.SetDataContextToObject(vm,context);


            // The binding path is only the property name, so it resolves against this view's
            // BindingContext, not against vm itself.
            this.SetBinding(Widget.GridCellWidthProperty, nameof(vm.GridCellWidth));
            this.SetBinding(Widget.GridCellHeightProperty, nameof(vm.GridCellHeight));

            VirtualizableChoicesList.SetItemClickAction(mainView, (itemViewModel, item) =>
            {
                             itemViewModel.ItemSelectionCommand?.Execute(item);
                             return Task.CompletedTask;
            });

            mainView.SelectionChanged += (sender, args) => { vm.EditPointControleCommand.Execute(mainView.SelectedItem); };
        }
    }
}
