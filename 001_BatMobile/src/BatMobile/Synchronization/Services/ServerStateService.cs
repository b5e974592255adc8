/*
 * Fetches a database's serialized server state from the databaseservices metadata endpoint by
 * appending the database name to the URL. The space source id and optional client config are
 * passed to the base.
 */
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Spaces;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Save;

namespace BatMobile.Synchronization.Services
{
    public class ServerStateService : SpacedService
    {
        protected override string RelativeUrl => UrlBuilder.Combine("/databaseservices", "metadata");

        public ServerStateService(string spaceSourceId, IClientConfig clientConfig = null) : base(spaceSourceId, clientConfig)
        {
        }

        public async Task<SerializedServerState> GetServerStateAsync(string database)
        {
            return await GetAsync<SerializedServerState>(UrlBuilder.Combine(RelativeUrl, database));
        }

    }
}
