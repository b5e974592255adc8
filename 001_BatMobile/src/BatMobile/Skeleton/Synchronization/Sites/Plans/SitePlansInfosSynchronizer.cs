/*
 * Pushes one site's committable plan-info records to the server. CommitPlansInfosAsync selects the
 * records. For each one, CommitDocumentAsync either sends the record's tracked changes through a
 * fixed set of per-topic services or, when no changes object exists, commits the whole document.
 * It then clears the record's action flag and saves the record.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Synchronization.Services.PlanInfos;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Synchronization.Sites.Plans
{
    public class SitePlansInfosSynchronizer
    {
        string _siteId;

        string ServiceBase => SDK.Utils.UrlBuilder.Combine(new[] { "public", "/chantiers", _siteId, "/plans/" });

        public SitePlansInfosSynchronizer(string siteId)
        {
            _siteId = siteId;
        }

        /// <summary>
        /// The flag reset and save run only if the commit did not throw, so a record that failed
        /// stays committable for the next run.
        /// </summary>
        protected async Task CommitDocumentAsync(PlanInfos localDocument)
        {
            PlanInfosChanges planInfosChanges = await localDocument.GetPlanInfosChangesAsync().NoSync();
            if (planInfosChanges != null)
            {
                await CommitChangesAsync(localDocument, planInfosChanges);
            }
            else
            {
                await DocumentBaseSynchronizationHelper.CommitDocumentAsync<StandardResponse>(localDocument, (sr) => sr.Rev).NoSync();
                planInfosChanges?.ClearChanges();
                if (planInfosChanges != null) await planInfosChanges.SaveForImport();
            }
            localDocument.ActionFlag = CouchDB.Document.ActionFlag.None;
            await localDocument.SaveForImport();
        }

        /// <summary>
        /// All eight services get the same changes object and run in a fixed order. The first
        /// failure stops the rest, but the finally block still saves the changes object, so its
        /// current state is persisted either way.
        /// </summary>
        protected async Task CommitChangesAsync(PlanInfos planInfos, PlanInfosChanges planInfosChanges)
        {
            try
            {
                List<ISitePlanInfosService> changesServices = new List<ISitePlanInfosService>()
            {
                new SitePlanInfosService(_siteId, planInfos.IdParent),
                new BiensAnnexesService(_siteId, planInfos.IdParent),
                new InfosComplementairesService(_siteId, planInfos.IdParent),
                new ElementsRemisService(_siteId, planInfos.IdParent),
                new ProprietairesService(_siteId, planInfos.IdParent),
                new LocatairesService(_siteId, planInfos.IdParent),
                new GestionnairesService(_siteId, planInfos.IdParent),
                new AppelFondsFinalService(_siteId, planInfos.IdParent, planInfos.Id)
            };

                foreach (var service in changesServices)
                {
                    await service.CommitDataArrayAsync(planInfosChanges);
                }
            }
            finally
            {
                await planInfosChanges.SaveForImport();
            }
        }

        public async Task CommitPlansInfosAsync()
        {
            // A null or blank site id makes the call do nothing.
            if (!string.IsNullOrWhiteSpace(_siteId))
            {
                // Records are fetched by matching their IdRoot to the site id, then filtered with
                // IsCommitableDocument before any is sent.
                List<PlanInfos> plansInfos = (await SitesAccessor.GetSiteDataFromRootTypeAsync<PlanInfos>(_siteId, nameof(PlanInfos.IdRoot)))
                                                                 .Where(pi => pi.IsCommitableDocument())
                                                                 .ToList();
                foreach (var planInfos in plansInfos)
                {
                    await CommitDocumentAsync(planInfos).NoSync();
                }
            }
        }
    }
}
