/*
 * Exercises site synchronization, favourites synchronization and the synchronization error history
 * against a fake server set up through DataSession. The site sync tests save a site and its root
 * zone, script s.Answer to route requests by URL, run SiteSynchronizer in ReadWrite mode directly,
 * and flush the serialization cache before reading stored documents back. The history tests share
 * OpenSyncHistoryAsync, which signs in as an administrator with three stored errors and opens the
 * history page through the sites page's command.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Synchronization.SynchronizationHistory;
using BatMobile.Site;
using BatMobile.Site.Models;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Sites.Favorite;
using BatMobile.CouchDB.Document;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Progression;
using BatMobile.Skeleton.Synchronization.Sites;
using Xunit;

namespace BatMobile.Tests.Data
{
    public class SyncTests : SignedInTests
    {
        [Fact]
        public void SiteSync_PushesLocalChanges_PullsDocumentsAndSequence_PurgesWhatTheServerLacks() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync();
            var site = new SiteModel("site1");
            await site.SaveForImport();
            await (await site.GetRootZoneAsync()).SaveForImport();
            var poi = new PositionnableItemModel(site.Id, null, "poi1", "plan1", null);
            // The site and zone are saved with SaveForImport while the point is saved with Save;
            // the point is the local change the sync is expected to POST to pois/create.
            await poi.Save();
            // The server's site listing gives poi1 at sequence 4 with no document and plan1 at
            // sequence 7 with a full PlanModel; the root zone is absent, so it is expected to be
            // purged, and the stored sequence is expected to end at 8, one past the highest key.
            string rows = "{\"rows\":[{\"id\":\"poi1\",\"key\":[\"poi1\",4]},{\"id\":\"plan1\",\"key\":[\"plan1\",7],\"doc\":"
                + "{\"$type\":\"PlanModel\",\"_id\":\"plan1\",\"_rev\":\"2-b\",\"IdRoot\":\"site1\",\"Label\":\"P1\"}}]}";
            // The "site1?" prefix matches only the listing with its query string, keeping it apart
            // from the site1/pois and site1/remoteinfos paths tested before and after it.
            s.Answer = (method, url, body) =>
                url.StartsWith("/webservices/chantierservices/site1/pois/create") ? (200, "{\"id\":\"poi1\",\"rev\":\"1-a\",\"status\":200}")
                : url.StartsWith("/webservices/chantierservices/site1?") ? (200, rows)
                : url.StartsWith("/webservices/chantierservices/site1/remoteinfos") ? (200, "{\"chantierId\":\"site1\",\"nbNc\":0}")
                : null;

            var result = await new SiteSynchronizer(new SiteSynchroProgressionViewModel(site), SynchronizationOptions.ReadWrite)
                .SynchronizeSiteAsync(site, new SynchronizationParameters(), CancellationToken.None);

            Assert.True(result.IsSuccessfull(), result.Exception?.ToString());
            Assert.Contains(s.Requests, r => r.StartsWith("POST /webservices/chantierservices/site1/pois/create") && r.Contains("\"PositionX\""));
            SerializationCache.Instance.Flush();
            // The revision "1-a" appears only in the create response, so the stored point was
            // updated from the server's reply to the push.
            Assert.Equal("1-a", (await LazySerialization.GetAsync<PositionnableItemModel>("poi1")).Revision);
            Assert.Equal("P1", (await LazySerialization.GetAsync<PlanModel>("plan1")).Label);
            Assert.Equal(8, (await SerializedSynchroSequences.GetInstanceAsync()).GetSequence("site1"));
            Assert.Null(await LazySerialization.GetAsync<ZoneModel>(site.RootZoneId));
            Assert.Equal(SynchronizationState.Synchronized, (await SerializedSiteStates.GetInstanceAsync()).GetState("site1"));
        });

        /// <summary>Two appointments added to a reserve, the server refuses one: the other, sent, is not sent again by the next sync.</summary>
        [Fact]
        public void SiteSync_OneOfTwoAddedAppointmentsRefused_TheSentOneIsNotSentAgain() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync();
            var site = new SiteModel("site3");
            await site.SaveForImport();
            await (await site.GetRootZoneAsync()).SaveForImport();
            var appointments = new Appointments(Appointments.Prefix + "r1", site.Id, "r1");
            // Two appointments today, 10:00 to 11:00 and 14:00 to 15:00.
            var (sent, refused) = (new Appointment(DateTime.Today, new TimeSpan(10, 0, 0), new TimeSpan(11, 0, 0)), new Appointment(DateTime.Today, new TimeSpan(14, 0, 0), new TimeSpan(15, 0, 0)));
            await appointments.AddAppointments(new[] { sent, refused });
            await appointments.Save();
            // Only the refused appointment's add request answers 500; other requests get null from
            // this function.
            s.Answer = (method, url, body) => url.Contains($"/{refused.Id}/add") ? (500, "{}") : null;

            // Each sync as after a new start: what is stored, nothing kept in memory.
            for (int sync = 1; sync <= 2; sync++)
            {
                SerializationCache.Instance.Flush();
                var result = await new SiteSynchronizer(new SiteSynchroProgressionViewModel(site), SynchronizationOptions.ReadWrite)
                    .SynchronizeSiteAsync(site, new SynchronizationParameters(), CancellationToken.None);
                // Each run reports failure because the refused appointment is still pending.
                Assert.False(result.IsSuccessfull());
            }

            // Two syncs give one add request for the accepted appointment and two for the refused
            // one, which stays pending and is retried.
            Assert.Single(s.Requests, r => r.Contains($"/{sent.Id}/add"));
            Assert.Equal(2, s.Requests.Count(r => r.Contains($"/{refused.Id}/add")));
        });

        [Fact]
        public void Favourite_IsSavedForPush_ThenSentAndReplacedByTheServerCopy() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync();
            var site = new SiteModel("site2");
            // Switching the favourite on a tile, with no server call yet, records the change
            // locally: the flag becomes ToUpdate and site2 is queued in ChantiersIdsToAdd.
            await new SiteTileViewModel(site).SwitchSiteFavoriteCommand.ExecuteAsync();
            var local = await FavoriteChantiers.GetCurrentUserFavoriteChantiersAsync();
            Assert.Equal(ActionFlag.ToUpdate, local.ActionFlag);
            Assert.Equal(new[] { "site2" }, local.ChantiersIdsToAdd);

            // Only the GET of favourites is answered, with a server copy whose id ends in the
            // user's key and whose list holds site2; the add POST gets null from this function.
            s.Answer = (method, url, body) => method == "GET" && url.StartsWith("/webservices/chantierservices/favorites?")
                ? (200, "{\"$type\":\"FavoriteChantiers\",\"_id\":\"FavoriteChantiers_" + s.User.UserKey + "\",\"Chantiers\":[\"site2\"]}") : null;
            await new BatMobile.Sites.Favorite.FavoriteChantiersSynchronizer().SynchronizeAsync();

            Assert.Contains(s.Requests, r => r.StartsWith("POST /webservices/chantierservices/favorites/add?") && r.Contains("\"Chantiers\"") && r.Contains("\"site2\""));
            Assert.DoesNotContain(s.Requests, r => r.Contains("favorites/remove"));
            local = await FavoriteChantiers.GetCurrentUserFavoriteChantiersAsync();
            // After the push and pull the local copy carries no pending flag or queued additions,
            // and its actual favourites match the server copy.
            Assert.Equal((ActionFlag.None, 0), (local.ActionFlag, local.ChantiersIdsToAdd.Count));
            Assert.Equal(new[] { "site2" }, local.ActualFavorites);
        });

        /// <summary>The history of synchronization errors: the header over the types sorts the rows by their type.</summary>
        [Fact]
        public void SyncHistory_TheTypeHeaderSortsByType() => AppTestHost.Run(async () =>
        {
            var vm = await OpenSyncHistoryAsync();
            // The header is tapped through the shared Minutes helper, as on screen, rather than
            // through the sort command.
            BatMobile.Tests.Minutes.MinutesSpace.Tap(Wording.Business.type);
            // By type, whichever the direction (the next case checks it); by date would be B, C, A or A, C, B.
            Assert.Contains(string.Join(",", vm.FilteredSynchronizationErrorCollection.Select(e => e.Type)), new[] { "A,B,C", "C,B,A" });
        });

        /// <summary>A column sorted the first time is in ascending order, as its state says, and in descending order the next.</summary>
        [Fact]
        public void SyncHistory_AColumnSortsAscendingFirst_ThenDescending() => AppTestHost.Run(async () =>
        {
            var vm = await OpenSyncHistoryAsync();
            // Sorting by date ascending puts the oldest first: B (3 days ago), C (2), A (1),
            // giving B,C,A; the second call reverses it to A,C,B.
            vm.SortCommand.Execute(SynchronizationHistoryViewModel.DATEID);
            Assert.Equal(ReservesListColumnSortState.ASCENDING, vm.SynchronizationErrorTitleCollection[SynchronizationHistoryViewModel.DATEID].SortState);
            Assert.Equal("B,C,A", string.Join(",", vm.FilteredSynchronizationErrorCollection.Select(e => e.Type)));
            vm.SortCommand.Execute(SynchronizationHistoryViewModel.DATEID);
            Assert.Equal("A,C,B", string.Join(",", vm.FilteredSynchronizationErrorCollection.Select(e => e.Type)));
        });

        /// <summary>
        /// A user with three stored synchronization errors (types A, B, C; B the oldest, A the newest), and the history
        /// page opened by the sites page's command.
        /// </summary>
        private static async Task<SynchronizationHistoryViewModel> OpenSyncHistoryAsync()
        {
            await DataSession.SignInAsync(BatMobile.Skeleton.Users.ApplicationStatus.Administrator, async () =>
            {
                // Dates are set relative to now, so the order by date is the same whatever day the
                // test runs: B oldest, then C, then A.
                foreach (var (type, days) in new[] { ("A", 1), ("B", 3), ("C", 2) })
                    await new SynchronizationError { Id = "error" + type, Type = type, Date = DateTime.UtcNow.AddDays(-days) }.SaveForImport();
            });
            // The cast requires the sites page to be current after sign-in; its
            // ErrorSynchroCommand navigates to the history page read on the next line.
            await ((BatMobile.Sites.SitesViewModel)((BatMobile.Sites.SitesPage)AppViewModel.Instance.Nav.CurrentPage).ViewModel).ErrorSynchroCommand.ExecuteAsync();
            var vm = (SynchronizationHistoryViewModel)((BatMobile.SynchronizationHistory.SynchronizationHistoryPage)AppViewModel.Instance.Nav.CurrentPage).ViewModel;
            // Loading counts as done once IsLoading is false and two column titles exist.
            await AppTestHost.Until(() => !vm.IsLoading && vm.SynchronizationErrorTitleCollection.Count == 2);
            return vm;
        }
    }
}
