/*
 * Sends a site's queued contact changes for one contact kind to the server. The subclass chooses
 * the pending list and the DTO wrapper, and paths sit under the site path plus contacts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Site.Clients;
using BatMobile.Site.Clients.SharedAreas;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Utils;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.SharedAreasContacts
{
    public abstract class SharedAreasContactsServiceBase<T> : SiteServiceBase, ISharedAreasContactsService
        where T : ClientBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, "contacts");

        protected SharedAreasContactsServiceBase(string siteId) : base(siteId)
        {
        }

        /// <summary>
        /// Sends the wrapped batch with POST, not PUT.
        /// </summary>
        protected async Task PutDataArrayAsync(IEnumerable<T> dataArray)
        {
            await PostAsync<StandardResponse>(JObject.FromObject(GetDtoFromElements(dataArray))).NoSync();
        }

        protected async Task DeleteDataArrayAsync(IEnumerable<T> dataArray)
        {
            // The DTO goes as the DELETE request body. The service path is left null, so
            // RelativeUrl is used.
            await DeleteAsync<StandardResponse>(null, JObject.FromObject(GetDtoFromElements(dataArray))).NoSync();
        }

        public abstract object GetDtoFromElements(IEnumerable<T> elements);

        /// <summary>
        /// Deletes go first, then Put entries. Each batch is removed from the list only after its
        /// request returns, and because this is the list held by the changes object, sent entries
        /// leave it. Example: [(A,Put),(B,Delete),(C,Post)] sends DELETE [B], then POST [A], and
        /// leaves [(C,Post)].
        /// </summary>
        public async Task CommitChangesAsync(SharedAreasContactsChanges sharedAreasContactsChanges)
        {
            List<KeyValuePair<T, HttpMethod>> dataArray = GetChangesFromSharedAreasContacts(sharedAreasContactsChanges);


            List<KeyValuePair<T, HttpMethod>> toDelete = dataArray.Where(c => c.Value == HttpMethod.Delete).ToList();
            if (toDelete.Any())
            {
                await DeleteDataArrayAsync(toDelete.Select(c => c.Key));
                dataArray.RemoveAll(c => c.Value == HttpMethod.Delete);
            }

            IEnumerable<KeyValuePair<T, HttpMethod>> toPut = dataArray.Where(c => c.Value == HttpMethod.Put);
            if (toPut.Any())
            {
                await PutDataArrayAsync(toPut.Select(c => c.Key));
                dataArray.RemoveAll(c => c.Value == HttpMethod.Put);
            }
        }

        public abstract List<KeyValuePair<T, HttpMethod>> GetChangesFromSharedAreasContacts(
            SharedAreasContactsChanges changes);
    }
}
