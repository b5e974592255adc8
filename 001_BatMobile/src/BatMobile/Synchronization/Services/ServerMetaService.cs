/*
 * Reads server metadata from the "meta" path relative to the given client config and returns it as
 * ServerMetadata.
 */
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Synchronization;

namespace BatMobile.Synchronization.Services
{
    public class ServerMetaService : ServiceBase
    {
        private static readonly string META = "meta";

        protected override string RelativeUrl => META;

        public ServerMetaService(IClientConfig clientConfig) : base(clientConfig)
        {
        }

        public async Task<ServerMetadata> GetServerMetaAsync()
        {
            return await GetAsync<ServerMetadata>();
        }
    }
}
