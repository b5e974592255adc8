using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Modules;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Sites;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Structure.Models;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace BatMobile.Tests.Data
{
    public class SiteSyncTests : SignedInTests
    {
        private static async Task<T> PopupAsync<T>(Task running = null)
        {
            T popup = default;
            for (int i = 0; i < 300 && popup == null && running?.IsCompleted != true; i++, await Task.Delay(10))
            {
                popup = PopupNavigation.Instance.PopupStack.OfType<T>().FirstOrDefault();
            }
            return popup;
        }

        /// <summary>From the site home: token refresh, server state, then the site list; a site the server no
        /// longer lists is purged, and the app goes back to the sites list with the single-site error popup.</summary>
        [Fact]
        public void SyncOfASiteNoLongerListed_PurgesIt_AndGoesBackToTheSitesWithTheError() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync();
            // The sites page reloads after the error and asks for the space's colour.
            s.Answer = (m, u, b) => u.Contains("/applicationtemplate") ? (200, "{\"CustomTileColor\":\"#336699\"}") : null;
            var site = new SiteModel("site4");
            await site.SaveForImport();
            var zone = await site.GetRootZoneAsync();
            await zone.SaveForImport();
            // The sites page loads the site tree in the background; the site home reads it.
            await SitesStructureManager.LocalInstance.InitializeAsync(true);
            var vm = new MultiModulesViewModel(site, zone);
            await AppViewModel.Instance.NavigateAsync(new MultiModulesPage(vm));

            var sync = vm.SynchronizationManager.SynchronizeSiteCommand.ExecuteAsync();
            await (await PopupAsync<SingleSynchroConfirmationPopup>(sync)).ConfirmCommand.ExecuteAsync();
            await sync;

            Assert.Equal(new[] { "GET /webservices/refresh", "GET /webservices/databaseservices/metadata/space", "GET /webservices/chantierservices/infos" },
                s.Requests.Where(r => !r.Contains("/site4?")).Select(r => r.Split('?', ' ').Take(2)).Select(p => string.Join(" ", p)));
            SerializationCache.Instance.Flush();
            Assert.Null(await SitesAccessor.GetSiteAsync("site4"));
            Assert.Null(await LazySerialization.GetAsync<ZoneModel>(site.RootZoneId));
            var popup = await PopupAsync<SingleSiteSynchroErrorPopup>();
            Assert.Equal((SingleSiteSynchroStatus.Deleted | SingleSiteSynchroStatus.Unavailable).GetMessage(site.SiteInfos.Name), popup?.StatusText);
            var sites = Assert.IsType<SitesPage>(AppViewModel.Instance.GetCurrentRealPage());
            await BatMobile.Services.DisplayPopupService.Instance.CloseAllPopupAsync();
            await AppTestHost.Until(() => !sites.ViewModel.IsLoading);
        });
    }
}
