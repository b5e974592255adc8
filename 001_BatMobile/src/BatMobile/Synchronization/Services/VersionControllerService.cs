/*
 * Queries version control with a GET on versioncontroller/autocontrol/lite, sending a version
 * query parameter built from the argument and returning the raw JObject. The caller supplies the
 * version string each time; the service stores none.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Spaces;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services
{
    public class VersionControllerService : SpacedService
    {
        /// <summary>
        /// Combined once, when the type initializes, and reused for every instance.
        /// </summary>
        private static readonly string VERSIONCONTROLLER =
            UrlBuilder.Combine("versioncontroller", "autocontrol", "lite");

        protected override string RelativeUrl => VERSIONCONTROLLER;

        public VersionControllerService(string spaceSourceId) : base(spaceSourceId)
        {
        }

        private List<KeyValuePair<string, string>> GetVersionQueryParameter(string version)
        {
            return WSConsts.GetQueryParams(WSConsts.GetQueryParam("version", version));
        }

        public async Task<JObject> GetVersionControllerAsync(string version)
        {
            return await GetAsync<JObject>(null, GetVersionQueryParameter(version));
        }
    }
}
