/*
 * Refreshes the local site metadata from the server list. SynchroSitesMetaAsync loads the saved
 * per-site states and fetches the rows, then collects each site and its infos. ComputeSiteState
 * updates the states from the archived and disabled flags, and everything is written in one bulk
 * save. Local sites whose id the server no longer lists are deleted last.
 */
namespace BatMobile.Skeleton.Synchronization.Sites
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using BatMobile.Database.Accessors;
    using BatMobile.Site.Infos;
    using BatMobile.Skeleton.Save;
    using BatMobile.Skeleton.Synchronization.Dto;
    using BatMobile.Synchronization.Services;
    using BatMobile.Utils;

    public class SitesSynchronizer
    {
        public SitesSynchronizer()
        {
        }

        /// <summary>
        /// Computes site state.
        /// </summary>
        /// <returns>True if state changed, false otherwise.</returns>
        /// <param name="chantiers">Chantiers.</param>
        /// <param name="sitesStateHelper">Sites state helper.</param>
        private bool ComputeSiteState(IEnumerable<Site.SiteModel> chantiers, SerializedSiteStates sitesStateHelper)
        {
            bool stateChanged = false;
            // Archived takes precedence over disabled when a site is both.
            foreach (var chantier in chantiers)
            {
                var currentLocalState = sitesStateHelper.GetState(chantier.Id);
                if (chantier.IsArchived())
                {
                    // A site that was Synchronized moves to the pending ToBeArchived state, and
                    // any other state except ToBeArchived goes straight to Archived. For example,
                    // NotSynchronized becomes Archived, Synchronized becomes ToBeArchived, and
                    // ToBeArchived is left as it is.
                    if (currentLocalState == SynchronizationState.Synchronized)
                    {
                        sitesStateHelper.SetState(chantier.Id, SynchronizationState.ToBeArchived);
                        stateChanged = true;
                    }
                    else if (currentLocalState != SynchronizationState.ToBeArchived)
                    {
                        sitesStateHelper.SetState(chantier.Id, SynchronizationState.Archived);
                        stateChanged = true;
                    }
                }
                else if (chantier.IsDisabled)
                {
                    // Same scheme as archiving, with ToBeTrashed as the pending state and Trashed
                    // as the final one.
                    if (currentLocalState == SynchronizationState.Synchronized)
                    {
                        sitesStateHelper.SetState(chantier.Id, SynchronizationState.ToBeTrashed);
                        stateChanged = true;
                    }
                    else if (currentLocalState != SynchronizationState.ToBeTrashed)
                    {
                        sitesStateHelper.SetState(chantier.Id, SynchronizationState.Trashed);
                        stateChanged = true;
                    }
                }
                else
                {
                    // An active site in any state but Synchronized, including a pending archive or
                    // trash state, is reset to NotSynchronized.
                    if (currentLocalState != SynchronizationState.Synchronized)
                    {
                        sitesStateHelper.SetState(chantier.Id, SynchronizationState.NotSynchronized);
                        stateChanged = true;
                    }
                }
            }
            return stateChanged;
        }

        /// <summary>
        /// Purge server chantier absent.
        /// </summary>
        /// <returns>Site who remain after remove.</returns>
        /// <param name="sites">Sites.</param>
        public static async Task<HashSet<Site.SiteModel>> PurgeSitesAsync(IEnumerable<Site.SiteModel> sites)
        {
            var siteAfterPurge = new HashSet<Site.SiteModel>();
            // Sites are deleted one at a time, each awaited before the next, and every deleted
            // site is added to the returned set.
            foreach (var site in sites)
            {
                await SiteSynchronizer.DeleteFullSiteAsync(site).NoSync();
                siteAfterPurge.Add(site);
            }

            return siteAfterPurge;
        }

        public async Task SynchroSitesMetaAsync()
        {
            var sitesStateHelper = await SerializedSiteStates.GetInstanceAsync().NoSync();

            var sitesInfosService = new SitesInfosService();
            var rows = await sitesInfosService.GetSitesInfosAsync().NoSync();

            var sitesToBeSaved = new List<Site.SiteModel>();
            var siteInfosToBeSaved = new List<SiteInfosModel>();
            var siteIds = new HashSet<string>();

            // Rows without a document are skipped, so their ids never reach siteIds and a matching
            // local site is purged.
            foreach (var row in rows.Where(s => s.Doc != null))
            {
                if (row.Doc.SiteInfosDto == null)
                {
                    // A site with no infos gets a placeholder named with the unknown-site wording
                    // and keyed by the row id and the site's infos id, so each saved site has an
                    // infos entry.
                    row.Doc.SiteInfosDto = (new SiteInfosModel(row.Id.ToString(), row.Doc.SiteInfosId)
                    {
                        Name = BatMobile.Wording.Skeleton.unknownSite
                    });
                }

                sitesToBeSaved.Add(row.Doc);
                siteInfosToBeSaved.Add(row.Doc.SiteInfosDto);
                siteIds.Add(row.Id);
            }

            var toBeSaved = sitesToBeSaved
                .Cast<ISavable>()
                .Concat(siteInfosToBeSaved.Cast<ISavable>())
                .ToList();

            // The state store joins the bulk save only when at least one state changed.
            if (ComputeSiteState(sitesToBeSaved, sitesStateHelper))
            {
                toBeSaved.Add(sitesStateHelper);
            }

            await GenericSaver.SaveOrUpdateBulkForImport(toBeSaved).NoSync();

            // Remove all sites which are no longer on the list
            await PurgeSitesAsync((await SitesAccessor.GetSitesAsync().NoSync()).Where(site => !siteIds.Contains(site.Id))).NoSync();
        }
    }
}
