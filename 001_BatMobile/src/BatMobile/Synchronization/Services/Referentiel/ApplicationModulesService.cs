/*
 * Reads the application module list with one GET and returns it deserialized as
 * ApplicationModules. Nothing is saved locally and no sequence is kept.
 */
using BatMobile.Modules;
using BatMobile.Skeleton.Spaces;
using BatMobile.SDK.Utils;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class ApplicationModulesService : SpacedService
    {
        static readonly string APPLICATION_MODULES = "applicationmodules";

        protected override string RelativeUrl
        {
            get
            {
                // The path starts at its own root rather than at a base URL.
                return UrlBuilder.Combine("/databaseservices", APPLICATION_MODULES);
            }
        }

        public async Task<ApplicationModules> GetApplicationModulesAsync()
        {
            return await GetAsync<ApplicationModules>();
        }
    }
}
