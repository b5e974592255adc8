using System.IO;
using System.Linq;
using BatMobile.Database;
using BatMobile.Demo;
using BatMobile.FormTemplates.Audit;
using BatMobile.Host.Platform;
using BatMobile.Modules;
using BatMobile.Services.Messager;
using BatMobile.Site.Audit.Elements.Edition;
using BatMobile.Sites;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Framework;
using BatMobile.Structure.View;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace BatMobile.Tests.Data
{
    public class DemoTests : SignedInTests
    {
        /// <summary>K: "demo" tapped on the sign-in page unzips the bundled demo data into the app data folder, opens it in a
        /// demo session on the sites page and shows the demo popup; sync is off in demo. The sites page shows the demo group
        /// and its two sites, one a favourite; the site's home shows its module tiles; a point on the
        /// audit plan offers the demo's audit form.</summary>
        [Fact]
        public void Demo_OpensTheDemoDataOnTheSitesPage_WithSyncOff() => AppTestHost.Run(async () =>
        {
            AppTestHost.StartApp();
            await AppTestHost.Until(() => AppViewModel.Instance?.Nav?.RootPage is AuthenticationPage);
            var nav = AppViewModel.Instance.Nav;
            var vm = (AuthenticationPageViewModel)((AuthenticationPage)nav.RootPage).ViewModel;
            await AppTestHost.Until(() =>
            {
                PopupNavigation.Instance.PopupStack.OfType<MessagePopup>().FirstOrDefault()?.CloseCommand.Execute(null);
                return !vm.IsHardLoading && HostScreen.CurrentPage() == nav.RootPage;
            });

            HostScreen.Tap(HostScreen.Find("Demo", "button"));

            await AppTestHost.Until(() => nav.CurrentPage is SitesPage && PopupNavigation.Instance.PopupStack.OfType<DemoPopup>().Any());
            Assert.True(ApplicationServices.Session.IsDemoSession);
            Assert.Equal((Session.DEMO_USERID, Session.DEMO_SPACE), (UserSpaceDatabaseManager.Instance.Infos.User, UserSpaceDatabaseManager.Instance.Infos.Space));
            Assert.True(File.Exists(Path.Combine(DemoHelper.GetDemoFolderPath(), UserSpaceDatabaseManager.GetDatabaseDefaultFileName(Session.DEMO_SPACE))));
            var sites = (SitesViewModel)((IPageSkeleton)nav.CurrentPage).ViewModel;
            Assert.False(sites.SynchronizationManager.SynchronizeSitesCommand.CanExecute(null));
            await BatMobile.Services.DisplayPopupService.Instance.CloseAllPopupAsync();
            await AppTestHost.Until(() => !sites.IsLoading);
            var group = Assert.IsType<SiteGroupTileViewModel>(Assert.Single(sites.ElementsVisualizationManager.Elements));
            Assert.Equal("Demo projects", group.Title);
            var favourite = Assert.Single(sites.FavoriteSites);

            HostScreen.Tap(HostScreen.Find("Demo projects"));
            await AppTestHost.Until(() => sites.ElementsVisualizationManager.Elements.Count == 2);
            Assert.Equal(new[] { favourite.Title, "School extension" }, sites.ElementsVisualizationManager.Elements.Select(t => t.Title));
            HostScreen.Tap(HostScreen.Find(favourite.Title));
            await AppTestHost.Until(() => nav.CurrentPage is MultiModulesPage);
            var home = (MultiModulesViewModel)((MultiModulesPage)nav.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !home.IsLoading);
            Assert.Equal(new[] { ApplicationModule.GDC, ApplicationModule.OPR, ApplicationModule.Audit, ApplicationModule.OBVOBEX, ApplicationModule.CR, ApplicationModule.GED },
                home.Modules.Select(m => m.Model.Module));

            // The audit plan's point creation offers the demo's form: audit tile, its module, the building, its plan, "point".
            HostScreen.Tap(HostScreen.Find("Audit", "row"));
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Text == "Audit"));
            foreach (var text in new[] { "Audit", "Building A", "Ground floor", AuditFormType.Point.TypeToString() })
            {
                await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Kind == "row" && (l.Text ?? "").Split(" | ").Contains(text)));
                HostScreen.Tap(HostScreen.Find(text, "row"));
            }
            await AppTestHost.Until(() => HostScreen.CurrentPage() is AuditFormSelectionPopup && HostScreen.Lines().Any(l => l.Text == "Cracks"));
        });
    }
}
