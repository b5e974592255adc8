/*
 * Checks that syncing the sites list drops local sites the server no longer returns for the user,
 * along with the plans and plan infos stored for them. Each test stores its documents through
 * DataSession.CreateAsync, then calls SynchronizeSitesKeepingOnlyKeptAsync, which scripts the fake
 * server to list only "kept" and runs the sync command of the sites page then showing. The tests
 * wait for the pre-sync popup's view model to stop loading before checking, and flush the
 * serialization cache first so reads come from what is stored rather than objects held in memory.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Controls.Tile;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Sites;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization.PreSynchronization;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace BatMobile.Tests.Data
{
    public class PurgeTests : SignedInTests
    {
        /// <summary>The sites list's sync, against a server whose only site for the user is "kept".</summary>
        private static async Task SynchronizeSitesKeepingOnlyKeptAsync(DataSession s)
        {
            // Requests are routed by URL: the current-user call answers with the session's own
            // user, the infos call returns a single row for the site "kept", and the structure
            // call returns a bare SitesStructure document; every other request gets null from this
            // function.
            s.Answer = (method, url, body) =>
                url.Contains("/currentuser") ? (200, JsonConvert.SerializeObject(s.User))
                : url.StartsWith("/webservices/chantierservices/infos") ? (200, "{\"rows\":[{\"id\":\"kept\",\"key\":[\"kept\",1],\"doc\":{\"$type\":\"SiteModel\",\"_id\":\"kept\"}}]}")
                : url.StartsWith("/webservices/structureservices") ? (200, "{\"_id\":\"SitesStructure\"}")
                : null;
            // The sync runs through whatever page is current, so the caller must already be on the
            // sites page; any other page makes this cast throw.
            var sites = (SitesViewModel)((IPageSkeleton)AppViewModel.Instance.Nav.CurrentPage).ViewModel;

            await sites.SynchronizationManager.SynchronizeSitesCommand.ExecuteAsync();
        }

        /// <summary>The sync of the sites asks the server for the user's sites (chantierservices/infos); a local site it no
        /// longer returns is purged, and the pre-sync tree offers only the sites returned.</summary>
        [Fact]
        public void SitesSync_PurgesTheSitesTheServerNoLongerReturns() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync(stored: async () =>
            {
                // Both sites exist locally before the sync, but only "kept" will be in the
                // server's answer.
                foreach (var id in new[] { "kept", "gone" })
                {
                    await new SiteModel(id).SaveForImport();
                }
            });
            await SynchronizeSitesKeepingOnlyKeptAsync(s);

            // Single throws unless exactly one pre-sync popup is on the stack.
            var popup = PopupNavigation.Instance.PopupStack.OfType<PreSynchroPopup>().Single();
            var vm = (PreSynchroViewModel)popup.BindingContext;
            await AppTestHost.Until(() => !vm.IsLoading);
            Assert.Contains(s.Requests, r => r.StartsWith("GET /webservices/chantierservices/infos"));
            SerializationCache.Instance.Flush();
            Assert.Null(await SitesAccessor.GetSiteAsync("gone"));
            Assert.Equal(new[] { "kept" }, (await SitesAccessor.GetSitesAsync()).Select(site => site.Id));
            // The tree's nodes carry PreSynchroSiteViewModel data; the expected list holds only
            // the returned site, not the purged one.
            Assert.Equal(new[] { "kept" }, vm.PreSynchroPartsTree.OfType<INode<TileViewModel>>().Select(n => ((PreSynchroSiteViewModel)n.Data).Site.Id));
            await BatMobile.Services.DisplayPopupService.Instance.CloseAllPopupAsync();
        });

        /// <summary>A purged site's plans go with their plan infos, which are found through the plans.</summary>
        [Fact]
        public void SitesSync_PurgesThePlanInfosOfAPurgedSite() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync(stored: async () =>
            {
                await new SiteModel("kept").SaveForImport();
                await new SiteModel("gone").SaveForImport();
                await new PlanModel("gone", "plan").SaveForImport();
                // The plan infos' id is PlanInfos.Prefix followed by the plan's id, "plan", which
                // is also the key the check below looks it up by.
                await new PlanInfos("gone", "plan", PlanInfos.Prefix + "plan").SaveForImport();
            });
            await SynchronizeSitesKeepingOnlyKeptAsync(s);

            var vm = (PreSynchroViewModel)PopupNavigation.Instance.PopupStack.OfType<PreSynchroPopup>().Single().BindingContext;
            await AppTestHost.Until(() => !vm.IsLoading);
            SerializationCache.Instance.Flush();
            Assert.Null(await LazySerialization.GetAsync<PlanModel>("plan"));
            Assert.Null(await LazySerialization.GetAsync<PlanInfos>(PlanInfos.Prefix + "plan"));
            await BatMobile.Services.DisplayPopupService.Instance.CloseAllPopupAsync();
        });
    }
}
