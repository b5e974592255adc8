/*
 * Loads export pipelines and export jobs from the user-space database as typed objects. Most
 * methods take two steps: they get the matching Id values from UserSpaceDatabaseManager.Instance,
 * either through a SQL query or through GetAllIdsAsync for one type, and then pass those ids to
 * LazySerialization to build the objects. The class holds no state of its own; the database
 * singleton and LazySerialization are what the methods share. GetExportPipelinesAsync works
 * differently: it resolves each id by trying the concrete pipeline types one after another.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Export.Jobs;
using BatMobile.Site.Audit.Elements.Jobs;
using BatMobile.Site.CompteRendu.Export.Jobs;
using BatMobile.Site.Reserve.Export.Jobs;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;

namespace BatMobile.Database.Accessors
{
    public static class ExportAccessor
    {
        /// <summary>
        /// Returns the jobs whose ancestorId equals pipelineId. Single quotes are doubled so the
        /// value stays inside the SQL string literal, so O'Brien is sent as O''Brien.
        /// </summary>
        public static async Task<IEnumerable<ExportJob>> GetPipelineExportJobsAsync(string pipelineId)
        {
            var jobIds = await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT Id FROM ExportJob WHERE ancestorId = '{pipelineId?.Replace("'", "''")}'").NoSync();
            return await LazySerialization.GetBulkAsync<ExportJob>(jobIds).NoSync();
        }

        [Obsolete]
        public static async Task<IEnumerable<ExportPipeline>> GetAllExportPipelinesAsync()
        {
            // The ids cover only rows stored as this exact type, and each per-type method below
            // follows the same pattern.
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(ExportPipeline));

            return await LazySerialization.GetBulkAsync<ExportPipeline>(ids).NoSync();
        }

        public static async Task<IEnumerable<SiteMinuteExportPipeline>> GetAllSiteMinuteExportPipelinesAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(SiteMinuteExportPipeline));

            return await LazySerialization.GetBulkAsync<SiteMinuteExportPipeline>(ids).NoSync();
        }

        public static async Task<IEnumerable<ArchiveSiteMinuteExportPipeline>> GetAllArchiveSiteMinuteExportPipelinesAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(ArchiveSiteMinuteExportPipeline));

            return await LazySerialization.GetBulkAsync<ArchiveSiteMinuteExportPipeline>(ids).NoSync();
        }

        public static async Task<IEnumerable<ReservesExportPipeline>> GetAllReservesExportPipelinesAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(ReservesExportPipeline));

            return await LazySerialization.GetBulkAsync<ReservesExportPipeline>(ids).NoSync();
        }

        public static async Task<IEnumerable<OprPVExportPipeline>> GetAllOprPVExportPipelinesAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(OprPVExportPipeline));

            return await LazySerialization.GetBulkAsync<OprPVExportPipeline>(ids).NoSync();
        }

        public static async Task<IEnumerable<ObvobexPVExportPipeline>> GetAllObvobexPVExportPipelinesAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(ObvobexPVExportPipeline));

            return await LazySerialization.GetBulkAsync<ObvobexPVExportPipeline>(ids).NoSync();
        }

        public static async Task<IEnumerable<AuditElementsExportPipeline>> GetAllAuditExportPipelinesAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(AuditElementsExportPipeline));

            return await LazySerialization.GetBulkAsync<AuditElementsExportPipeline>(ids).NoSync();
        }

        public static async Task<IEnumerable<ExportJob>> GetAllExportJobsAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(ExportJob));

            return await LazySerialization.GetBulkAsync<ExportJob>(ids).NoSync();
        }

        /// <summary>
        /// Results follow the order of the input ids. An id that no type resolves is dropped, so
        /// the list can be shorter than the input.
        /// </summary>
        public static async Task<IEnumerable<ExportPipeline>> GetExportPipelinesAsync(IEnumerable<string> ids)
        {
            var pipelines = new List<ExportPipeline>();

            foreach (var pipelineId in ids)
            {
                // The ?? chain stops at the first type that returns an object, so an id is
                // resolved as the earliest matching type and later lookups are not made. Each id
                // can take up to six awaited lookups in a row. The as casts give every operand the
                // common type ExportPipeline so the chain compiles.
                var pipeline = await LazySerialization.GetAsync<ReservesExportPipeline>(pipelineId) as ExportPipeline 
                               ?? await LazySerialization.GetAsync<OprPVExportPipeline>(pipelineId) as ExportPipeline
                               ?? await LazySerialization.GetAsync<ObvobexPVExportPipeline>(pipelineId) as ExportPipeline
                               ?? await LazySerialization.GetAsync<SiteMinuteExportPipeline>(pipelineId) as ExportPipeline
                               ?? await LazySerialization.GetAsync<ArchiveSiteMinuteExportPipeline>(pipelineId) as ExportPipeline
                               ?? await LazySerialization.GetAsync<AuditElementsExportPipeline>(pipelineId);

                // This is null only when none of the six types returned an object for this id.
                if (pipeline != null)
                {
                    pipelines.Add(pipeline);
                }
            }
            
            return pipelines;
        }
    }
}
