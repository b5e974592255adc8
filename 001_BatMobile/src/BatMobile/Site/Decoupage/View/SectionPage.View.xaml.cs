/*
 * Builds the section page's content in code: an elements visualizer bound to the view model's
 * ElementsVisualizationManager shows the section's parts either as tiles or as a tree. The tree
 * uses a selector that gives each node a colored tile by its data type. Each toolbar item is bound
 * by command name to the page's BindingContext, and every report export shares
 * ExportReportCommand, with the report passed as the parameter.
 */
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Site.Decoupage.Tile;
using PCLStorage;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SkiaSharp;
using BatMobile.Skeleton.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using BatMobile.SDK.Utils;
using BatMobile.SDK.ElementsVisualizer;
using SolbeRia.XForms.SDK.Controls.TreeView;

namespace BatMobile.Site.Decoupage.View
{
    public partial class SectionPage : PageSkeleton, ITrackablePage
    {
        /// <summary>
        /// The view: the section's parts in the elements visualizer, as tiles or as a tree.
        /// </summary>
        private void InitializeComponent()
        {
            var elementsVisualizer = new ElementsVisualizer();
            elementsVisualizer.SetBinding(ElementsVisualizer.ManagerProperty, "ElementsVisualizationManager");
            elementsVisualizer.VisualizationTemplates = new VisualizationTemplateSelector
            {
                GridTemplate = CreateDecoupageTileTemplate(),
                TreeTemplate = CreateSectionTreeItemTemplateSelector()
            };
            Content = elementsVisualizer;

            // The toolbar: each item runs the view model's command of that name, and is hidden where the
            // view model has no such command or refuses it (the section view models differ by module).
            ToolBarItemsPrimary.Add(CreateToolBarItem("\uF05A", Wording.Skeleton.informations, "ShowSectionInformationCommand"));
            ToolBarItemsPrimary.Add(CreateToolBarItem("\uF03A", Wording.Business.goToList, "SwitchToElementsCommand"));
            ToolBarItemsPrimary.Add(CreateToolBarItem("\uF03A", Wording.Business.goToList, "SwitchToReservesCommand"));
            ToolBarItemsSecondary.Add(CreateToolBarItem("\uF021", Wording.Skeleton.synchronize, "SynchroSiteCommand"));
            ToolBarItemsSecondary.Add(CreateToolBarItem("\uF029", Wording.Skeleton.qrCodeScanTitle, "ScanCodeCommand"));
            ToolBarItemsSecondary.Add(CreateToolBarItem("\uF0C0", Wording.Business.coOwnership, "OpenSharedAreasContactsCommand"));
            ToolBarItemsSecondary.Add(CreateToolBarItem("\uF0AE", Wording.Business.activatedForms, "OpenAuditFormTemplateCompositionCommand"));
            foreach (var (report, description) in new[] { (Report.RapportReserves, Wording.Business.reportDefects), (Report.FicheReserve, Wording.Business.fiche),
                (Report.PVReception, Wording.Business.pvReception), (Report.PVReceptionLot, Wording.Business.pvReceptionLot), (Report.PVLivraison, Wording.Business.pvDelivery),
                (Report.PVAnticipe, Wording.Business.pvAnticipe), (Report.PVCles, Wording.Business.pvKeys), (Report.PVClesPsla, Wording.Business.pvKeys),
                (Report.PVLivraisonSyndic, Wording.Business.pvDeliveryCommonParts), (Report.PVClesSyndic, Wording.Business.pvKeysCommonParts), (Report.Audit, Wording.Business.report) })
                ToolBarItemsSecondary.Add(CreateToolBarItem("\uF15C", description, "ExportReportCommand", report));
        }

        private SkeletonToolBarItem CreateToolBarItem(string icon, string description, string commandName, object parameter = null)
        {
            // CommandParameter carries the report for the export items and stays null for all
            // other commands.
            var item = new SkeletonToolBarItem(icon, description, null, SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes.Solid) { HiddenWhenDisabled = true, CommandParameter = parameter };
            // The binding path goes through the page itself, so the command follows whichever view
            // model the page is bound to.
            item.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext." + commandName, source: this));
            return item;
        }

        /// <summary>
        /// Creates the template selector used by the section tree.
        /// </summary>
        private SectionTreeItemTemplateSelector CreateSectionTreeItemTemplateSelector()
        {
            return new SectionTreeItemTemplateSelector
            {
                PlanTemplate = CreateTreeTileTemplate(Color.FromHex("#66D9FF")),
                BienTemplate = CreateTreeTileTemplate(Color.FromHex("#FF927E")),
                ZoneTemplate = CreateTreeTileTemplate(Color.FromHex("#FFC966"))
            };
        }

        /// <summary>
        /// Creates a tree tile template with the given color.
        /// </summary>
        /// <param name="color">The tile color.</param>
        private DataTemplate CreateTreeTileTemplate(Color color)
        {
            // The factory runs once for each tree tile created, and each tile gets the color
            // captured here.
            return new DataTemplate(() =>
            {
                var tile = new TreeDecoupageTileView();
                tile.SetValue(TreeDecoupageTileView.ColorProperty, color);
                // The source is the page, so the command comes from the page's view model rather
                // than from the tile's own node data.
                tile.SetBinding(TreeDecoupageTileView.ShowInformationCommandProperty,
                    new Binding("BindingContext.ShowTileInformationCommand", source: this));
                return tile;
            });
        }

        /// <summary>
        /// Creates the tile template used by the list.
        /// </summary>
        private DataTemplate CreateDecoupageTileTemplate()
        {
            // Grid tiles get a margin of 5 on every side, which spaces neighbouring tiles apart.
            return new DataTemplate(() => new DecoupageTileView { Margin = new Thickness(5) });
        }
    }
}
