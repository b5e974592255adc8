 /*
  * Pushes the current user's pending favorite-site additions and removals to the server, then
  * fetches the server's favorite list and saves it locally for import.
  */
 using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Sites.Favorite;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using Newtonsoft.Json.Linq;

namespace BatMobile.Skeleton.Synchronization.Sites
{
    public class FavoriteChantiersSynchronizer
    {
        public async Task SynchronizeAsync()
        {
            // Committing first means the list fetched next already includes the local additions
            // and removals.
            await CommitAsync().NoSync();
            await UpdateAsync().NoSync();
        }

        public async Task UpdateAsync()
        {
            var serverChatiers = await new FavoriteChantiersService().GetFavoriteChantiersAsync().NoSync();

            await serverChatiers.SaveForImport().NoSync();
        }

        public async Task CommitAsync()
        {
            var currentUserChantiers = await FavoriteChantiers.GetCurrentUserFavoriteChantiersAsync();

            // A null result means there is nothing to push, and an empty id list is skipped so no
            // request is sent for it.
            if (currentUserChantiers != null)
            {
                if (currentUserChantiers.ChantiersIdsToRemove.Any())
                {
                    await new FavoriteChantiersService().RemoveFavoriteChantiersAsync(currentUserChantiers.ChantiersIdsToRemove).NoSync();
                }

                if (currentUserChantiers.ChantiersIdsToAdd.Any())
                {
                    await new FavoriteChantiersService().AddFavoriteChantiersAsync(currentUserChantiers.ChantiersIdsToAdd).NoSync();
                }
            }
        }
    }
}
