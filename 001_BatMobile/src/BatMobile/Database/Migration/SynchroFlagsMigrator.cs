/*
 * Creates a local synchronization state for each site tile that has none, marking it to be pushed
 * when the site has pending local changes, then refreshes that site's status.
 */
using BatMobile.Site.Flags;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Sites;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public static class SynchroFlagsMigrator
    {
        private static async Task<IEnumerable<string>> GetToUpdateSiteIdsAsync()
        {
            // Collects IdRoot from five item tables where ActionFlag is nonzero; UNION removes
            // duplicate (ActionFlag, IdRoot) pairs, so one IdRoot can still appear once per
            // distinct flag.
            return await UserSpaceDatabaseManager.Instance.Query("SELECT IdRoot FROM (Select ActionFlag, IdRoot FROM ReserveOprModel Union Select ActionFlag, IdRoot FROM ReserveGdcModel Union Select ActionFlag, IdRoot FROM PieceChantier Union Select ActionFlag, IdRoot FROM PositionnableItemModel Union Select ActionFlag, IdRoot FROM GrilleCotationChantierModel)WHERE ActionFlag != 0").NoSync();
        }

        public static async Task CreateLocalSiteSynchronizationStatesAsync(SitesViewModel sitesViewModel)
        {
            var siteIds = await GetToUpdateSiteIdsAsync();
            // ToList snapshots the tiles before the awaits below.
            foreach (var siteVM in sitesViewModel.GetCacheItems().OfType<Site.SiteTileViewModel>().ToList())
            {
                var siteId = siteVM.Site.Id;
                if (!siteVM.HasState())
                {
                    await
                        LocalAncestorSynchronizationStateHelper.UpdateStateAsync(siteId,
                            toBePushed: siteIds.Contains(siteId)).NoSync();
                        await sitesViewModel.UpdateSiteStatusAsync(siteId);
                }
            }
        }
    }
}
