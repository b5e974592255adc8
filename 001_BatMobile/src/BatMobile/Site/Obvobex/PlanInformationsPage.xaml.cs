/*
 * Builds the page in code instead of XAML: a tab view holding a synthesis tab and eight more tabs,
 * each bound to a sub-view-model path, plus a secondary toolbar with six export items, a reports
 * inbox item and a cancel item. A data trigger turns the back action into a check when HasChanged
 * reads "True". Wording turns a dictionary and key into a localized binding.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MoreLinq;
using BatMobile.Site.Obvobex.ElementRemis;
using BatMobile.Site.Obvobex.Statut;
using BatMobile.Site.Obvobex.Synthese;
using BatMobile.Site.Obvobex.Vente;
using BatMobile.Site.Obvobex.Paiement;
using BatMobile.Site.Obvobex.Livraison;
using BatMobile.Site.Obvobex.Bien;
using BatMobile.Site.Obvobex.Compteurs;
using BatMobile.Site.Obvobex.Contacts;
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using System.Reflection;
using BatMobile.SDK.Controls.TabbedView;
using BatMobile.Export;
using BatMobile.Export.Options;

namespace BatMobile.Site.Obvobex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanInformationsPage : PageSkeleton
    {
        private const string BusinessWording = "Wording.Business";
        private const string SkeletonWording = "Wording.Skeleton";
        private const string ExportReportCommandPath = "BindingContext.ExportReportCommand";
        private const string ExportIcon = "\uF15C";

        private PlanInformationsPage PlanInfosPage;
        private TabbedView tabs;
        private TabbedPageItem syntheseTab;

        public PlanInformationsPage(IPageSkeletonViewModel viewModel) : base(viewModel)
        {
			InitializeComponent();
        }

        private void InitializeComponent()
        {
            var tabbedView = new TabbedView();
            var syntheseTabItem = CreateTab("synthesis", "obvobex_synthese", "SyntheseTabVM", new SyntheseTabView(), false);

            PlanInfosPage = this;
            tabs = tabbedView;
            syntheseTab = syntheseTabItem;

            var hasChangedTrigger = new DataTrigger(typeof(PageSkeleton))
            {
                Binding = new Binding("HasChanged"),
                Value = "True"
            };
            hasChangedTrigger.Setters.Add(new Setter
            {
                Property = PageSkeleton.NavigationBackActionProperty,
                Value = NavigationBackAction.Check
            });
            Triggers.Add(hasChangedTrigger);

            var exportGroup = new SkeletonToolBarGroupItem();
            exportGroup.SetValue(SkeletonToolBarItem.TextProperty, ExportIcon);
            exportGroup.SetBinding(SkeletonToolBarItem.DescriptionProperty, Wording(BusinessWording, "pvs"));
            exportGroup.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            exportGroup.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            exportGroup.Items.Add(CreateExportItem(Report.PVLivraison, "pvDelivery"));
            exportGroup.Items.Add(CreateExportItem(Report.PVAnticipe, "pvAnticipe"));
            exportGroup.Items.Add(CreateExportItem(Report.PVCles, "pvKeys"));
            exportGroup.Items.Add(CreateExportItem(Report.PVClesPsla, "pvKeys"));
            exportGroup.Items.Add(CreateExportItem(Report.PVLivraisonSyndic, "pvDeliveryCommonParts"));
            exportGroup.Items.Add(CreateExportItem(Report.PVClesSyndic, "pvKeysCommonParts"));
            ToolBarItemsSecondary.Add(exportGroup);

            var reportsInboxItem = new SkeletonToolBarItem();
            reportsInboxItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            reportsInboxItem.SetValue(SkeletonToolBarItem.CommandProperty, ReportsInboxHelper.OpenReportsInboxCommand);
            reportsInboxItem.SetBinding(SkeletonToolBarItem.CommandParameterProperty, new Binding("BindingContext.Site.Id", source: this));
            reportsInboxItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Wording(BusinessWording, "reportsInbox"));
            reportsInboxItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            reportsInboxItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF310");
            ToolBarItemsSecondary.Add(reportsInboxItem);

            var cancelItem = new SkeletonToolBarItem();
            cancelItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.CancelEditionCommand", source: this));
            cancelItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF0E2");
            cancelItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Wording(SkeletonWording, "cancel"));
            cancelItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            cancelItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            ToolBarItemsSecondary.Add(cancelItem);

            tabbedView.CurrentTab = syntheseTabItem;
            tabbedView.TabbedPageItems.Add(syntheseTabItem);
            tabbedView.TabbedPageItems.Add(CreateTab("status", "obvobex_statut", "StatutTabVM", new StatutTabView()));
            tabbedView.TabbedPageItems.Add(CreateTab("sale", "obvobex_vente", "VenteTabVM", new VenteTabView()));
            tabbedView.TabbedPageItems.Add(CreateTab("property", "obvobex_bien", "BienTabVM", new BienTabView()));
            tabbedView.TabbedPageItems.Add(CreateTab("contacts", "obvobex_contacts", "ContactsTabVM", new ContactsTabView()));
            tabbedView.TabbedPageItems.Add(CreateTab("meters", "obvobex_compteurs", "CompteursTabVM", new CompteursTabView()));
            tabbedView.TabbedPageItems.Add(CreateTab("payment", "obvobex_paiement", "PaiementTabVM", new PaiementTabView()));
            tabbedView.TabbedPageItems.Add(CreateTab("handoverItems", "obvobex_elementremis", "ElementsRemisTabVM", new ElementsRemisTabView()));
            tabbedView.TabbedPageItems.Add(CreateTab("handover", "obvobex_livraison", "LivraisonTabVM", new LivraisonTabView()));

            SetValue(ContentPage.ContentProperty, tabbedView);
        }

        /// <summary>
        /// Every item binds the same page-level command and passes its own Report as the parameter,
        /// so one command serves all six reports; PVCles and PVClesPsla share the "pvKeys" text.
        /// </summary>
        private SkeletonToolBarItem CreateExportItem(Report report, string wordingKey)
        {
            var item = new SkeletonToolBarItem();
            item.SetValue(SkeletonToolBarItem.TextProperty, ExportIcon);
            // With the page as source, the path reaches the command through the page's
            // BindingContext.
            item.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding(ExportReportCommandPath, source: this));
            item.SetValue(SkeletonToolBarItem.CommandParameterProperty, report);
            item.SetBinding(SkeletonToolBarItem.DescriptionProperty, Wording(BusinessWording, wordingKey));
            item.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            item.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            return item;
        }

        /// <summary>
        /// Only the synthesis tab passes false, so it stays enabled. Every other tab follows its
        /// sub-view-model, e.g. "StatutTabVM" enables the tab through "StatutTabVM.IsVisible".
        /// </summary>
        private static TabbedPageItem CreateTab(string titleKey, string trackingName, string viewModelPath, View content, bool enabledByViewModel = true)
        {
            var tab = new TabbedPageItem();
            tab.SetBinding(TabbedPageItem.TabTitleProperty, Wording(BusinessWording, titleKey));
            tab.SetValue(TabbedPageItem.TrackingNameProperty, trackingName);
            if (enabledByViewModel)
                tab.SetBinding(VisualElement.IsEnabledProperty, new Binding(viewModelPath + ".IsVisible"));
            else
                tab.SetValue(VisualElement.IsEnabledProperty, true);
            tab.SetBinding(TabbedPageItem.SelectCommandProperty, new Binding("SelectTabCommand"));
            // The select command receives the sub-view-model object itself.
            tab.SetBinding(TabbedPageItem.SelectCommandParameterProperty, new Binding(viewModelPath));
            // The content view's bindings then resolve relative to that sub-view-model.
            content.SetBinding(BindableObject.BindingContextProperty, new Binding(viewModelPath));
            tab.SetValue(ContentView.ContentProperty, content);
            return tab;
        }

        private static BindingBase Wording(string dictionary, string key)
        {
            IMarkupExtension<BindingBase> extension = new LocExtension
            {
                Dict = dictionary,
                Assembly = "BatMobile",
                Text = key
            };
            // No service provider is passed, since the extension is used here outside XAML
            // parsing.
            return extension.ProvideValue(null);
        }
    }
}
