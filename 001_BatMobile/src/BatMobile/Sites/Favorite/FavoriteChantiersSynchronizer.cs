/*
 * Synchronizes the user's favorite sites with the server: pending local additions and removals are
 * sent first, then the server's current model is fetched and saved with SaveForImport. The commit
 * runs before the update, so the fetched model already includes the changes just sent.
 */
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Sites.Favorite
{
    public class FavoriteChantiersSynchronizer
    {
        public async Task SynchronizeAsync()
        {
            await CommitAsync().NoSync();
            await UpdateAsync().NoSync();
        }

        public async Task UpdateAsync()
        {
            FavoriteChantiersService ws = new FavoriteChantiersService();
            var dbModel = await ws.GetFavoriteChantiersAsync();

            await dbModel.SaveForImport().NoSync();
        }

        public async Task CommitAsync()
        {
            FavoriteChantiersService ws = new FavoriteChantiersService();
            var localModel = await FavoriteChantiers.GetCurrentUserFavoriteChantiersAsync();
            if (localModel != null)
            {
                // Removals are sent before additions, and each call is skipped when its list is
                // empty; without a local document nothing is sent.
                if (localModel.ChantiersIdsToRemove.Any())
                { await ws.RemoveFavoriteChantiersAsync(localModel.ChantiersIdsToRemove).NoSync(); }

                if (localModel.ChantiersIdsToAdd.Any())
                { await ws.AddFavoriteChantiersAsync(localModel.ChantiersIdsToAdd).NoSync(); }
            }
        }
    }
}
