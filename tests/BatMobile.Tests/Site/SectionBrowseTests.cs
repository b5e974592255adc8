/*
 * Checks browsing of a site's breakdown in the reserves section: listing, sorting, searching and
 * opening parts in grid mode, the tree shown after a reload, and a jump to a tile. Each test
 * builds parts under the site's root with SiteData. It then pushes a SectionPage over a
 * ReservesSectionViewModel made from the site, the part to show, an OPR reserve service and a tile
 * resolver sharing that service. Finally it waits until loading ends and the expected number of
 * tiles shows.
 */
using System.Linq;
using BatMobile.Modules;
using BatMobile.SDK.ElementsVisualizer;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Skeleton;
using Xunit;

namespace BatMobile.Tests.Site
{
    public class SectionBrowseTests : SignedInTests
    {
        // The served sqlite-net (1.11) maps only properties with a public get and set: PartBaseModel.IdRoot/PredecessorId
        // (protected set) and every private [Column] blob get no column, so the breakdown can't be read back from the database.
        [Fact]
        public void Section_ListsSortsSearchesAndOpensItsParts() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            // Lot D goes inside this zone, so the root lists three tiles, not four.
            var zone = await d.AddPartAsync<ZoneModel>(d.Root, "Zone B");
            await d.AddPartAsync<BienModel>(d.Root, "Lot A");
            await d.AddPartAsync<PlanModel>(d.Root, "Plan C");
            await d.AddPartAsync<BienModel>(zone, "Lot D");
            var service = new OprReserveAccessService(new ModuleContext());
            await AppViewModel.Instance.NavigateAsync(new SectionPage(new ReservesSectionViewModel(d.Site, d.Root, service, new DecoupageTileResolver(d.Site, service))));
            var vm = (ReservesSectionViewModel)((SectionPage)SiteData.CurrentPage).ViewModel;
            var grid = vm.ElementsVisualizationManager;
            await AppTestHost.Until(() => !vm.IsLoading && grid.Elements.Count == 3);

            // The first listing is sorted by title.
            Assert.Equal(new[] { "Lot A", "Plan C", "Zone B" }, grid.Elements.Select(t => t.Title));
            Assert.False(vm.IsNotRoot);

            // The second sort entry sorts by type and puts zones first, as asserted below.
            await ((SolbeRia.XForms.SDK.Utils.MutexAsyncCommand)grid.ElementsSorts[1].Command).ExecuteAsync();
            Assert.Equal(new[] { "Zone B", "Lot A", "Plan C" }, grid.Elements.Select(t => t.Title));
            // The chosen sort is stored in the user's settings.
            Assert.Equal(SortMode.ByType, ApplicationServices.Session.UserSettings.PreferredSortMode);

            // The lower-case word finds "Zone B", so the search ignores case.
            vm.SearchViewModel.SearchWord = "zone";
            await vm.SearchViewModel.SearchCommand.ExecuteAsync();
            Assert.Equal("Zone B", Assert.Single(grid.Elements).Title);

            await grid.Elements.Single().OpenCommand.ExecuteAsync();
            var inner = (ReservesSectionViewModel)((SectionPage)SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !inner.IsLoading && inner.ElementsVisualizationManager.Elements.Any());
            Assert.Same(zone, inner.Model);
            Assert.Equal("Lot D", inner.ElementsVisualizationManager.Elements.Single().Title);
            // The opened zone appears as the single breadcrumb level.
            Assert.Equal("Zone B", inner.ElementsVisualizationManager.Levels.Single().Name);

            await AppViewModel.Instance.NavigateBackAsync();
            // Cancelling the search brings back the full list, which holds the plan tile.
            await vm.SearchViewModel.CancelCommand.ExecuteAsync();
            await grid.Elements.OfType<PlanTileVM>().Single().OpenCommand.ExecuteAsync();
            // A plan tile opens a plan page rather than another section.
            Assert.IsType<PlanPage>(SiteData.CurrentPage);
        });

        /// <summary>In tree mode, the reload that follows a sync shows each part and each breadcrumb level once.</summary>
        [Fact]
        public void TreeMode_TheReloadAfterASyncShowsEachPartOnce() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            var zone = await d.AddPartAsync<ZoneModel>(d.Root, "Zone B");
            await d.AddPartAsync<BienModel>(zone, "Lot D");
            await d.AddPartAsync<PlanModel>(zone, "Plan E");
            // Set before the section is built, so it loads as a tree.
            ApplicationServices.Session.UserSettings.PreferredNavigationMode = VisualizationMode.Tree;
            var service = new OprReserveAccessService(new ModuleContext());
            await AppViewModel.Instance.NavigateAsync(new SectionPage(new ReservesSectionViewModel(d.Site, zone, service, new DecoupageTileResolver(d.Site, service))));
            var vm = (ReservesSectionViewModel)((SectionPage)SiteData.CurrentPage).ViewModel;
            var tree = vm.ElementsVisualizationManager;
            await AppTestHost.Until(() => !vm.IsLoading && tree.TreeElements.Count() == 2);

            // This is the reload run after a sync, called directly here.
            await vm.GlobalReloadAsync();

            // Sorted because the test checks only that each title shows once, not the tree's
            // order.
            Assert.Equal(new[] { "Lot D", "Plan E" }, tree.TreeElements.OfType<SolbeRia.XForms.SDK.Controls.TreeView.Tree.INode<DecoupageBaseTileViewModel>>().Select(n => n.Data.Title).OrderBy(t => t));
            Assert.Equal("Zone B", Assert.Single(tree.Levels).Name);
        });

        /// <summary>
        /// In grid mode, a jump to a tile of the section opens it at once as a root tile, as in tree mode, and not as a
        /// deeper part's tile, through the walk down the site's parts behind a loading page.
        /// </summary>
        [Fact]
        public void GridMode_AJumpToATileOpensItAsARootTile() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            var zone = await d.AddPartAsync<ZoneModel>(d.Root, "Zone B");
            var service = new OprReserveAccessService(new ModuleContext());
            await AppViewModel.Instance.NavigateAsync(new SectionPage(new ReservesSectionViewModel(d.Site, d.Root, service, new DecoupageTileResolver(d.Site, service))));
            var vm = (ReservesSectionViewModel)((SectionPage)SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !vm.IsLoading && vm.ElementsVisualizationManager.Elements.Count == 1);
            var pages = new System.Collections.Generic.List<string>();
            // Records the type name of each page pushed onto the navigation during the jump.
            System.EventHandler<Xamarin.Forms.NavigationEventArgs> pushed = (s, e) => pages.Add(e.Page.GetType().Name);
            AppViewModel.Instance.Nav.Pushed += pushed;

            await vm.JumpToPartCommand.ExecuteAsync(vm.ElementsVisualizationManager.Elements.Single());
            AppViewModel.Instance.Nav.Pushed -= pushed;

            var inner = (ReservesSectionViewModel)((SectionPage)SiteData.CurrentPage).ViewModel;
            Assert.Same(zone, inner.Model);
            // Exactly one page was pushed, the zone's section.
            Assert.Equal(new[] { "SectionPage" }, pages);
        });
    }
}
