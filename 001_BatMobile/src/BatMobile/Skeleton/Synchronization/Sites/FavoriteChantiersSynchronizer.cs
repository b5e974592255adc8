 using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Site.Models;
using BatMobile.Utils;
using Newtonsoft.Json.Linq;

namespace BatMobile.Skeleton.Synchronization.Sites
{
    /// <summary>
    /// Pushes local favourite-site changes, then pulls the server list.
    /// </summary>
    public class FavoriteChantiersSynchronizer
    {
        public async Task SynchronizeAsync()
        {
            // Commit runs first so the list pulled next already reflects pending local additions
            // and removals.
            await CommitAsync().NoSync();
            await UpdateAsync().NoSync();
        }

        public async Task UpdateAsync()
        {
            var serverChatiers = await WebServicesClient.Get<FavoriteChantiers>(WSConsts.FAVORITES).NoSync();

            await serverChatiers.SaveForImport().NoSync();
        }

        public async Task CommitAsync()
        {
            var currentUserChantiers = await FavoriteChantiers.GetCurrentUserFavoriteChantiersAsync();

            if (currentUserChantiers != null)
            {
                // Removals are sent before additions, and each request only when its list is
                // non-empty.
                if (currentUserChantiers.ChantiersIdsToRemove.Any())
                {
                    var json = new JObject { { "Chantiers", new JArray(currentUserChantiers.ChantiersIdsToRemove) } };
                    await WebServicesClient.Put<FavoriteChantiers>(WSConsts.FAVORITES_REMOVE, json).NoSync();
                }

                if (currentUserChantiers.ChantiersIdsToAdd.Any())
                {
                    var json = new JObject { { "Chantiers", new JArray(currentUserChantiers.ChantiersIdsToAdd) } };
                    await WebServicesClient.Put<FavoriteChantiers>(WSConsts.FAVORITES_ADD, json).NoSync();
                }
            }
        }
    }
}
