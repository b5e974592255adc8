using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Export.Jobs;
using BatMobile.Services;
using BatMobile.Site.Reserve.Export.Jobs;
using BatMobile.Site.CompteRendu.Export.Jobs;
using BatMobile.Site.Audit.Elements.Jobs;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton;
using BatMobile.Synchronization.Services.Export;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Export
{
    /// <summary>Helpers for commands related to loading & visualizing the Export pipelines.</summary>
    public static class ReportsInboxHelper
    {
        /// <summary>tells whether downloading & viewing exports is allowed
        /// we don't want to allow it in demo sessions, because attempts to download would generate
        /// error messages that would confuse the user. No exports are available for demo accounts</summary>
        public static bool CanExport => !Session.IsDemoSession;

        /// <summary>
        /// Deletes the local pipelines of six kinds, and the local jobs, whose ids are missing from
        /// the lists just received. For example, local ids {A, B, C} against received {B} deletes A
        /// and C. An empty received list deletes every local one.
        /// </summary>
        private static async Task PurgeExportDataAsync(IEnumerable<ExportPipeline> updatedPipelines, IEnumerable<ExportJob> updatedJobs)
        {
            // since local skramons are the ones that require excessive updates and force the
            // default behaviour of deleting everything, we manually ensure only the right
            // skramons are purged and avoid purging unnecessary data as well
            var currentReservesPipelines = await ExportAccessor.GetAllReservesExportPipelinesAsync().NoSync();
            var currentOprPVPipelines = await ExportAccessor.GetAllOprPVExportPipelinesAsync().NoSync();
            var currentPVsPipelines = await ExportAccessor.GetAllObvobexPVExportPipelinesAsync().NoSync();
            var currentSiteMinutesPipelines = await ExportAccessor.GetAllSiteMinuteExportPipelinesAsync().NoSync();
            var currentArchiveSiteMinutesPipelines = await ExportAccessor.GetAllArchiveSiteMinuteExportPipelinesAsync().NoSync();
            var currentAuditPipelines = await ExportAccessor.GetAllAuditExportPipelinesAsync().NoSync();
            // Each kind is checked against the ids of all received pipelines, whatever their kind,
            // so a local pipeline survives if any received pipeline shares its id.
            var reservesPipelineIdsToBePurged = currentReservesPipelines.Select(doc => doc.Id).Except(updatedPipelines.Select(pipe => pipe.Id)).ToList();
            var oprPVPipelineIdsToBePurged = currentOprPVPipelines.Select(doc => doc.Id).Except(updatedPipelines.Select(pipe => pipe.Id)).ToList();
            var pvsPipelineIdsToBePurged = currentPVsPipelines.Select(doc => doc.Id).Except(updatedPipelines.Select(pipe => pipe.Id)).ToList();
            var siteMinutesPipelineIdsToBePurged = currentSiteMinutesPipelines.Select(doc => doc.Id).Except(updatedPipelines.Select(pipe => pipe.Id)).ToList();
            var archiveSiteMinutesPipelineIdsToBePurged = currentArchiveSiteMinutesPipelines.Select(doc => doc.Id).Except(updatedPipelines.Select(pipe => pipe.Id)).ToList();
            var auditPipelineIdsToBePurged = currentAuditPipelines.Select(doc => doc.Id).Except(updatedPipelines.Select(pipe => pipe.Id)).ToList();
            await UserSpaceDatabaseManager.Instance.DeleteManyAsync(typeof(ReservesExportPipeline), reservesPipelineIdsToBePurged).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteManyAsync(typeof(OprPVExportPipeline), oprPVPipelineIdsToBePurged).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteManyAsync(typeof(ObvobexPVExportPipeline), pvsPipelineIdsToBePurged).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteManyAsync(typeof(SiteMinuteExportPipeline), siteMinutesPipelineIdsToBePurged).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteManyAsync(typeof(ArchiveSiteMinuteExportPipeline), archiveSiteMinutesPipelineIdsToBePurged).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteManyAsync(typeof(AuditElementsExportPipeline), auditPipelineIdsToBePurged).NoSync();


            var currentJobs = await ExportAccessor.GetAllExportJobsAsync().NoSync();
            var jobIdsToBePurged = currentJobs.Select(doc => doc.Id).Except(updatedJobs.Select(job => job.Id)).ToList();
            await UserSpaceDatabaseManager.Instance.DeleteManyAsync(typeof(ExportJob), jobIdsToBePurged).NoSync();

            SerializationCache.Instance.RemoveObjects(reservesPipelineIdsToBePurged
                                                      .Concat(pvsPipelineIdsToBePurged)
                                                      .Concat(siteMinutesPipelineIdsToBePurged)
                                                      .Concat(jobIdsToBePurged));
        }

        /// <summary>opens the Reports viewer page for a site. If the site identifier is null or empty,
        /// the Reports viewer page for the geographical area of interest will be opened instead</summary>
        /// <param name="siteContext">site identifier</param>
        public static Task OpenReportsInboxAsync(string siteContext)
            => AppViewModel.Instance.NavigateAsync(new ReportsInboxPage(new ReportsInboxViewModel(siteContext)));
        
        /// <summary>
        /// Returns CriticalError when the web call fails critically, Error when no pipeline list
        /// comes back, and Success once the pipelines are saved and the stale ones purged.
        /// </summary>
        public static async Task<HandleWebServiceStatus> FetchExportPipelinesAsync()
        {
            var pipelinesService = new AllExportPipelinesService();
            var pipelinesServiceHandle = await WebServicesService.HandleWebServiceAsync(pipelinesService.GetPipelinesAsync()).NoSync();
            // Only a critical error stops here. Any other status goes on to the result check, and
            // a null result gives Error.
            if(pipelinesServiceHandle.Status == HandleWebServiceStatus.CriticalError)
            {
                return HandleWebServiceStatus.CriticalError;
            }
            var pipelines = pipelinesServiceHandle.Result;

            if(pipelines != null)
            {
                // Null entries are dropped before their jobs are read and before they count as
                // kept in the purge.
                var availablePipelines = pipelines.Where(pipe => pipe != null).ToList();
                var jobs = availablePipelines.SelectMany(pipe => pipe.Jobs)
                    .ToList();

                // Pipelines whose ToBasePipeline returns null are not saved. Their ids still reach
                // the purge through availablePipelines, so matching local rows are kept.
                await GenericSaver.SaveOrUpdateBulkForImport(availablePipelines.Select(pipe => pipe.ToBasePipeline()).Where(pipe => pipe != null).Concat<ISavable>(jobs).ToList()).NoSync();

                // This runs only when a list was received, so a failed fetch never wipes local
                // data.
                await PurgeExportDataAsync(availablePipelines, jobs).NoSync();

                // Both caches are flushed only after the save and the purge have finished.
                SerializationCache.Instance.Flush<ExportJob>();
                SerializationCache.Instance.Flush<ExportPipeline>();
                return HandleWebServiceStatus.Success;
            }
            return HandleWebServiceStatus.Error;
        }

        /// <summary>the command triggered to open the Reports viewer page for a site. If the site identifier is null or empty,
        /// the Reports viewer page for the geographical area of interest will be opened instead</summary>
        public static MutexAsyncCommand<string> OpenReportsInboxCommand =
            new MutexAsyncCommand<string>(OpenReportsInboxAsync, s => CanExport);
    }
}
