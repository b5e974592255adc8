/*
 * Reads site groups and the sites structure through LazySerialization. Listing all groups first
 * queries the user-space database for every SiteGroup Id, then fetches those ids in one bulk call.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Structure.Models;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Database.Accessors
{
    public static class SiteGroupsAccessor
    {
        public static async Task<IEnumerable<SiteGroup>> GetSiteGroupsAsync()
        {
            // The query selects only Id values, and these are passed straight to GetBulkAsync as
            // the keys to load.
            var siteGroupIds = await UserSpaceDatabaseManager.Instance.Query(
                "SELECT Id FROM SiteGroup").NoSync();
            return await LazySerialization.GetBulkAsync<SiteGroup>(siteGroupIds).NoSync();
        }

        public static async Task<SiteGroup> GetSiteGroupAsync(string siteGroupId)
        {
            return await LazySerialization.GetAsync<SiteGroup>(siteGroupId);
        }

        /// <summary>
        /// The key is the fixed SitesStructure.UniqueId, so every call asks for the same record.
        /// </summary>
        public static async Task<SitesStructure> GetOrCreateSitesStructureAsync()
        {
            return await LazySerialization.GetOrCreateAsync<SitesStructure>(SitesStructure.UniqueId);
        }
    }
}
