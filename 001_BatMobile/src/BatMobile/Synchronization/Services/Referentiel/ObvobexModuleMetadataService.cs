using BatMobile.ObvobexClient;
using BatMobile.Skeleton.Spaces;

using BatMobile.SDK.Utils;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace BatMobile.Synchronization.Services.Referentiel
{
    /// <summary>
    /// Fetches module metadata from gpaservices and converts it to ObvobexModuleMetadata in a single
    /// call; nothing is stored or purged here.
    /// </summary>
    public class ObvobexModuleMetadataService : SpacedService
    {
        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine("/gpaservices/", "module");
            }
        }

        public async Task<ObvobexModuleMetadata> GetObvobexModuleMetadataAsync()
        {
            return ObvobexModuleMetadata.CreateFromModuleMetadata(await GetAsync<ModuleMetadata>());
        }
    }
}
