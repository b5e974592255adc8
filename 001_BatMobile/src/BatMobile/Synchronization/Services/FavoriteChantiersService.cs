/*
 * Reads and edits a list of favorite site ids under the favorites path of the chantierservices
 * endpoint. Adding and removing post the ids as a JSON array.
 */
using BatMobile.Skeleton.Spaces;
using BatMobile.Sites.Favorite;
using BatMobile.SDK.Utils;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace BatMobile.Synchronization.Services
{
    public class FavoriteChantiersService : ElementsServiceBase
    {
        internal static readonly string FAVORITES = "favorites";
        protected static readonly string FAVORITES_CHANTIERS_TAG = "Chantiers";
        protected override string RelativeUrl => UrlBuilder.Combine(new string[] { "/chantierservices/", FAVORITES });

        // Methods -------------------------

        protected JObject GetJObjectFromSiteIds(IEnumerable<string> siteIds) => new JObject{
                    { FAVORITES_CHANTIERS_TAG, new JArray(siteIds) }
                };

        public async Task<FavoriteChantiers> GetFavoriteChantiersAsync()
        {
            return await GetAsync<FavoriteChantiers>();
        }

        public async Task<FavoriteChantiers> RemoveFavoriteChantiersAsync(IEnumerable<string> siteIds)
        {
            // The body is {"Chantiers": [ids...]}; with no customService, the request goes to
            // RelativeUrl plus "remove".
            return await RemoveAsync<FavoriteChantiers>(GetJObjectFromSiteIds(siteIds));
        }

        public async Task<FavoriteChantiers> AddFavoriteChantiersAsync(IEnumerable<string> siteIds)
        {
            // The same body is posted to RelativeUrl plus "add"; an empty sequence sends an empty
            // array.
            return await AddAsync<FavoriteChantiers>(GetJObjectFromSiteIds(siteIds));
        }
    }
}
