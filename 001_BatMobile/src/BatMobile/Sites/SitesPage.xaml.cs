/*
 * Builds the sites page in code. It binds the title to the current session, fills two toolbars,
 * and registers grid and tree template selectors as resources. It lays out an all-sites tab and a
 * favorites tab, each with empty-state overlays bound to flags, and opens on all sites.
 */
using System.Collections.Generic;
using BatMobile.Export;
using BatMobile.SDK;
using BatMobile.Services;
using BatMobile.SDK.ElementsVisualizer;
using BatMobile.SDK.Controls.FontControls;
using BatMobile.SDK.Controls.TabbedView;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Structure.View;
using DLToolkit.Forms.Controls;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.CodeDom.Compiler;
using BatMobile.Demo;
using BatMobile.Site;
using FontAwesomeTypes = SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes;


namespace BatMobile.Sites
{
	[XamlFilePath("Sites\\SitesPage.xaml")]
	public partial class SitesPage : BatMobile.Skeleton.Framework.PageSkeleton, BatMobile.SDK.Utils.Tracking.ITrackablePage
	{
		/// <summary>
		/// Commands bound with source MPage resolve through the page's BindingContext.
		/// </summary>
		private void InitializeComponent()
		{
			MPage = this;
			if (StyleId == null) StyleId = "MPage";

			BackgroundColor = Color.Transparent;
			SetValue(PageSkeleton.IsSearchableProperty, true);
			this.SetBinding(TitleProperty, "SessionManager.CurrentSpaceName");
			this.SetBinding(PageSkeleton.SubtitleProperty, "SessionManager.CurrentOrganizationName");
			SetBinding(PageSkeleton.TitleCommandProperty, new Binding("BindingContext.SessionManager.SwitchSpaceCommand", source: MPage));

			var reserveListItem = new SkeletonToolBarItem();
			reserveListItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			reserveListItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.SwitchToReservesCommand", source: MPage));
			reserveListItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Business", "reserveList"));
			reserveListItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
			reserveListItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF0CB");
			ToolBarItemsPrimary.Add(reserveListItem);

			var demoIntroItem = new SkeletonToolBarItem();
			demoIntroItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			demoIntroItem.SetValue(SkeletonToolBarItem.CommandProperty, ApplicationServices.OpenDemoIntroPopupCommand);
			demoIntroItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Skeleton", "demoIntro"));
			demoIntroItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
			demoIntroItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF1D8");
			var demoNotSentTrigger = new DataTrigger(typeof(SkeletonToolBarItem))
			{
				Binding = new Binding("DemoViewModel.DemoFormViewModel.IsSent", source: ApplicationServices.DemoHelper),
				Value = "False"
			};
			demoNotSentTrigger.Setters.Add(new Setter { Property = SkeletonToolBarItem.TextColorProperty, Value = Color.Red });
			((ICollection<TriggerBase>)demoIntroItem.GetValue(VisualElement.TriggersProperty)).Add(demoNotSentTrigger);
			ToolBarItemsPrimary.Add(demoIntroItem);

			var synchronizeItem = new SkeletonToolBarItem();
			synchronizeItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			synchronizeItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.SynchronizationManager.SynchronizeSitesCommand", source: MPage));
			synchronizeItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Skeleton", "synchronize"));
			synchronizeItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF021");
			ToolBarItemsPrimary.Add(synchronizeItem);

			var dashboardItem = new SkeletonToolBarItem();
			dashboardItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			dashboardItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.DashboardManager.OpenDashboardCommand", source: MPage));
			dashboardItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Ged", "dashboard"));
			dashboardItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
			dashboardItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF200");
			ToolBarItemsSecondary.Add(dashboardItem);

			var scanCodeItem = new SkeletonToolBarItem();
			scanCodeItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			scanCodeItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Skeleton", "qrCodeScanTitle"));
			scanCodeItem.SetValue(SkeletonToolBarItem.CommandProperty, ApplicationServices.ScanCodeCommand);
			scanCodeItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
			scanCodeItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF029");
			ToolBarItemsSecondary.Add(scanCodeItem);

			var settingsItem = new SkeletonToolBarItem();
			settingsItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			settingsItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.SettingsManager.OpenSettingsCommand", source: MPage));
			settingsItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Skeleton", "settings"));
			settingsItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF013");
			ToolBarItemsSecondary.Add(settingsItem);

			var accountItem = new SkeletonToolBarItem();
			accountItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			accountItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.UserManager.OpenUserEditionCommand", source: MPage));
			accountItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Business", "myAccount"));
			accountItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF406");
			ToolBarItemsSecondary.Add(accountItem);

			var reportsInboxItem = new SkeletonToolBarItem();
			reportsInboxItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			reportsInboxItem.SetValue(SkeletonToolBarItem.CommandProperty, ReportsInboxHelper.OpenReportsInboxCommand);
			reportsInboxItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Business", "reportsInbox"));
			reportsInboxItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
			reportsInboxItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF310");
			ToolBarItemsSecondary.Add(reportsInboxItem);

			var spacesItem = new SkeletonToolBarItem();
			spacesItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			spacesItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Business", "spaces"));
			spacesItem.SetBinding(SkeletonToolBarItem.SubDescriptionProperty, new Binding("BindingContext.SessionManager.CurrentSpaceDescription", source: MPage));
			spacesItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.SessionManager.SwitchSpaceCommand", source: MPage));
			spacesItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF1AD");
			ToolBarItemsSecondary.Add(spacesItem);

			var licensesItem = new SkeletonToolBarItem();
			licensesItem.SetValue(SkeletonToolBarItem.CommandProperty, BrowserServices.OpenBrowserLinkCommand);
			var licencesUrl = ((IMarkupExtension<string>)new AppSettingsExtension { Setting = AppSetting.LicencesAppUrl }).ProvideValue(null);
			licensesItem.SetValue(SkeletonToolBarItem.CommandParameterProperty, licencesUrl);
			licensesItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF5F3");
			licensesItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Business", "licenses"));
			licensesItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			ToolBarItemsSecondary.Add(licensesItem);

			var logoutItem = new SkeletonToolBarItem();
			logoutItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
			logoutItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.SessionManager.LogoutCommand", source: MPage));
			logoutItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Localized("Wording.Skeleton", "logoutTitle"));
			logoutItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF2F5");
			ToolBarItemsSecondary.Add(logoutItem);

			var gridTemplateSelector = new SitesStructureTemplateSelector();
			var siteGridTemplate = new DataTemplate();
			var siteGridLoader = new SiteGridTemplateLoader { parentValues = new object[] { siteGridTemplate, gridTemplateSelector, this }, root = this };
			((Xamarin.Forms.Internals.IDataTemplate)siteGridTemplate).LoadTemplate = siteGridLoader.LoadDataTemplate;
			gridTemplateSelector.SiteTemplate = siteGridTemplate;
			var siteGroupGridTemplate = new DataTemplate();
			var siteGroupGridLoader = new SiteGroupGridTemplateLoader { parentValues = new object[] { siteGroupGridTemplate, gridTemplateSelector, this }, root = this };
			((Xamarin.Forms.Internals.IDataTemplate)siteGroupGridTemplate).LoadTemplate = siteGroupGridLoader.LoadDataTemplate;
			gridTemplateSelector.SiteGroupTemplate = siteGroupGridTemplate;
			Resources.Add("elementsGridTemplateSelector", gridTemplateSelector);

			var treeTemplateSelector = new SitesStructureTreeTemplateSelector();
			var siteGroupTreeTemplate = new DataTemplate();
			var siteGroupTreeLoader = new SiteGroupTreeTemplateLoader { parentValues = new object[] { siteGroupTreeTemplate, treeTemplateSelector, this }, root = this };
			((Xamarin.Forms.Internals.IDataTemplate)siteGroupTreeTemplate).LoadTemplate = siteGroupTreeLoader.LoadDataTemplate;
			treeTemplateSelector.SiteGroupTemplate = siteGroupTreeTemplate;
			var siteTreeTemplate = new DataTemplate();
			var siteTreeLoader = new SiteTreeTemplateLoader { parentValues = new object[] { siteTreeTemplate, treeTemplateSelector, this }, root = this };
			((Xamarin.Forms.Internals.IDataTemplate)siteTreeTemplate).LoadTemplate = siteTreeLoader.LoadDataTemplate;
			treeTemplateSelector.SiteTemplate = siteTreeTemplate;
			Resources.Add("elementsTreeTemplateSelector", treeTemplateSelector);

			var tabbedView = new TabbedView();

			allSitesTab = new TabbedPageItem();
			if (allSitesTab.StyleId == null) allSitesTab.StyleId = "allSitesTab";
			allSitesTab.SetBinding(TabbedPageItem.TabTitleProperty, Localized("Wording.Business", "allSites"));

			var allSitesLayout = new AbsoluteLayout();

			var elementsVisualizer = new BatMobile.SDK.ElementsVisualizer.ElementsVisualizer();
			elementsVisualizer.SetBinding(BatMobile.SDK.ElementsVisualizer.ElementsVisualizer.ManagerProperty, "ElementsVisualizationManager");
			elementsVisualizer.SetValue(BatMobile.SDK.ElementsVisualizer.ElementsVisualizer.TreeOrientationProperty, ScrollOrientation.Both);
			elementsVisualizer.SetValue(BatMobile.SDK.ElementsVisualizer.ElementsVisualizer.TemporaryLoaderHeightProperty, 60d);
			AbsoluteLayout.SetLayoutBounds(elementsVisualizer, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(elementsVisualizer, AbsoluteLayoutFlags.All);
			var visualizationTemplates = new VisualizationTemplateSelector();
			visualizationTemplates.GridTemplate = gridTemplateSelector;
			visualizationTemplates.TreeTemplate = treeTemplateSelector;
			elementsVisualizer.SetValue(BatMobile.SDK.ElementsVisualizer.ElementsVisualizer.VisualizationTemplatesProperty, visualizationTemplates);
			allSitesLayout.Children.Add(elementsVisualizer);

			var allSitesSynchroPanel = new StackLayout();
			allSitesSynchroPanel.SetBinding(IsVisibleProperty, "DisplayEmptyAlertSynchro");
			AbsoluteLayout.SetLayoutBounds(allSitesSynchroPanel, new Rectangle(0.5, 0.5, -1d, -1d));
			AbsoluteLayout.SetLayoutFlags(allSitesSynchroPanel, AbsoluteLayoutFlags.PositionProportional);
			var allSitesSynchroButton = new FAButton();
			allSitesSynchroButton.AutomationId = "SynchroFAB";
			allSitesSynchroButton.SetBinding(ContentButton.CommandProperty, "SynchronizationManager.SynchronizeSitesCommand");
			allSitesSynchroButton.SetValue(FAButton.TextAwesomeProperty, "\uF021");
			allSitesSynchroButton.SetDynamicResource(FAButton.TextAwesomeBackgroundColorProperty, "AppColor");
			allSitesSynchroButton.SetValue(FAButton.TextAwesomeBackgroundSizeProperty, 60d);
			allSitesSynchroButton.SetValue(FAButton.TextAwesomeColorProperty, Color.White);
			allSitesSynchroButton.SetValue(FAButton.TextAwesomeLabelTypeProperty, FontAwesomeTypes.Solid);
			allSitesSynchroButton.SetValue(FAButton.TextAwesomeOffSetProperty, new Thickness(0d, 0d, 0d, 0d));
			allSitesSynchroButton.SetValue(FAButton.TextAwesomeSizeProperty, 30d);
			allSitesSynchroPanel.Children.Add(allSitesSynchroButton);
			var allSitesSynchroLabel = new Label();
			allSitesSynchroLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
			allSitesSynchroLabel.SetBinding(Label.TextProperty, Localized("Wording.Skeleton", "synchronizeToGetData"));
			allSitesSynchroLabel.TextColor = Color.Black;
			allSitesSynchroLabel.HorizontalTextAlignment = TextAlignment.Center;
			allSitesSynchroLabel.HorizontalOptions = LayoutOptions.Center;
			allSitesSynchroPanel.Children.Add(allSitesSynchroLabel);
			allSitesLayout.Children.Add(allSitesSynchroPanel);

			var allSitesNoSearchResult = new NoDataIndicator();
			allSitesNoSearchResult.SetValue(NoDataIndicator.ModeProperty, NoDataMode.Search);
			allSitesNoSearchResult.SetBinding(IsVisibleProperty, "DisplayEmptyAlertSearch");
			AbsoluteLayout.SetLayoutBounds(allSitesNoSearchResult, new Rectangle(0.5, 0.5, -1d, -1d));
			AbsoluteLayout.SetLayoutFlags(allSitesNoSearchResult, AbsoluteLayoutFlags.PositionProportional);
			allSitesLayout.Children.Add(allSitesNoSearchResult);

			var emptySiteGroup = new NoDataIndicator();
			emptySiteGroup.SetValue(NoDataIndicator.ModeProperty, NoDataMode.NoData);
			emptySiteGroup.SetBinding(IsVisibleProperty, "DisplayEmptySiteGroupAlert");
			AbsoluteLayout.SetLayoutBounds(emptySiteGroup, new Rectangle(0.5, 0.5, -1d, -1d));
			AbsoluteLayout.SetLayoutFlags(emptySiteGroup, AbsoluteLayoutFlags.PositionProportional);
			allSitesLayout.Children.Add(emptySiteGroup);

			allSitesTab.Content = allSitesLayout;
			tabbedView.TabbedPageItems.Add(allSitesTab);

			favoriteSitesTab = new TabbedPageItem();
			if (favoriteSitesTab.StyleId == null) favoriteSitesTab.StyleId = "favoriteSitesTab";
			favoriteSitesTab.SetBinding(TabbedPageItem.TabTitleProperty, Localized("Wording.Business", "myFavorites"));

			var favoritesLayout = new AbsoluteLayout();

			var favoritesList = new FlowListView();
			favoritesList.BackgroundColor = Color.Transparent;
			favoritesList.SetValue(FlowListView.FlowColumnMinWidthProperty, 170d);
			favoritesList.SetBinding(FlowListView.FlowItemsSourceProperty, "FavoriteSites");
			favoritesList.IsPullToRefreshEnabled = false;
			favoritesList.RowHeight = 182;
			favoritesList.SeparatorVisibility = SeparatorVisibility.None;
			AbsoluteLayout.SetLayoutBounds(favoritesList, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(favoritesList, AbsoluteLayoutFlags.All);
			var favoriteSiteTemplate = new DataTemplate();
			var favoriteSiteLoader = new FavoriteSiteTemplateLoader { parentValues = new object[] { favoriteSiteTemplate, favoritesList, favoritesLayout, favoriteSitesTab, tabbedView, this }, root = this };
			((Xamarin.Forms.Internals.IDataTemplate)favoriteSiteTemplate).LoadTemplate = favoriteSiteLoader.LoadDataTemplate;
			favoritesList.SetValue(FlowListView.FlowColumnTemplateProperty, favoriteSiteTemplate);
			favoritesLayout.Children.Add(favoritesList);

			var favoritesSynchroPanel = new StackLayout();
			favoritesSynchroPanel.SetBinding(IsVisibleProperty, "DisplayEmptyAlertSynchro");
			AbsoluteLayout.SetLayoutBounds(favoritesSynchroPanel, new Rectangle(0.5, 0.5, -1d, -1d));
			AbsoluteLayout.SetLayoutFlags(favoritesSynchroPanel, AbsoluteLayoutFlags.PositionProportional);
			var favoritesSynchroButton = new FAButton();
			favoritesSynchroButton.AutomationId = "SynchroFAB";
			favoritesSynchroButton.SetBinding(ContentButton.CommandProperty, "SynchronizationManager.SynchronizeSitesCommand");
			favoritesSynchroButton.SetValue(FAButton.TextAwesomeProperty, "\uF021");
			favoritesSynchroButton.SetDynamicResource(FAButton.TextAwesomeBackgroundColorProperty, "AppColor");
			favoritesSynchroButton.SetValue(FAButton.TextAwesomeBackgroundSizeProperty, 60d);
			favoritesSynchroButton.SetValue(FAButton.TextAwesomeColorProperty, Color.White);
			favoritesSynchroButton.SetValue(FAButton.TextAwesomeLabelTypeProperty, FontAwesomeTypes.Solid);
			favoritesSynchroButton.SetValue(FAButton.TextAwesomeOffSetProperty, new Thickness(0d, 0d, 0d, 0d));
			favoritesSynchroButton.SetValue(FAButton.TextAwesomeSizeProperty, 30d);
			favoritesSynchroPanel.Children.Add(favoritesSynchroButton);
			var favoritesSynchroLabel = new Label();
			favoritesSynchroLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
			favoritesSynchroLabel.SetBinding(Label.TextProperty, Localized("Wording.Skeleton", "synchronizeToGetData"));
			favoritesSynchroLabel.TextColor = Color.Black;
			favoritesSynchroLabel.HorizontalTextAlignment = TextAlignment.Center;
			favoritesSynchroLabel.HorizontalOptions = LayoutOptions.Center;
			favoritesSynchroPanel.Children.Add(favoritesSynchroLabel);
			favoritesLayout.Children.Add(favoritesSynchroPanel);

			var favoritesNoSearchResult = new NoDataIndicator();
			favoritesNoSearchResult.SetValue(NoDataIndicator.ModeProperty, NoDataMode.Search);
			favoritesNoSearchResult.SetBinding(IsVisibleProperty, "DisplayEmptyFavoriteAlertSearch");
			AbsoluteLayout.SetLayoutBounds(favoritesNoSearchResult, new Rectangle(0.5, 0.5, -1d, -1d));
			AbsoluteLayout.SetLayoutFlags(favoritesNoSearchResult, AbsoluteLayoutFlags.PositionProportional);
			favoritesLayout.Children.Add(favoritesNoSearchResult);

			var favoritesNoData = new NoDataIndicator();
			favoritesNoData.SetValue(NoDataIndicator.ModeProperty, NoDataMode.NoData);
			favoritesNoData.SetBinding(IsVisibleProperty, "DisplayEmptyFavoriteAlertData");
			AbsoluteLayout.SetLayoutBounds(favoritesNoData, new Rectangle(0.5, 0.5, -1d, -1d));
			AbsoluteLayout.SetLayoutFlags(favoritesNoData, AbsoluteLayoutFlags.PositionProportional);
			favoritesLayout.Children.Add(favoritesNoData);

			favoriteSitesTab.Content = favoritesLayout;
			tabbedView.TabbedPageItems.Add(favoriteSitesTab);

			tabbedView.CurrentTab = allSitesTab;

			Content = tabbedView;
		}

		/// <summary>
		/// Returns a localized text binding for a key in the named dictionary of the BatMobile
		/// assembly.
		/// </summary>
		private static BindingBase Localized(string dictionary, string key)
		{
			var extension = new LocExtension { Dict = dictionary, Assembly = "BatMobile", Text = key };
			return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
		}
	}
}
