/*
 * Reads one export job by id. The route combines the export-services root, "jobs" and the pipeline
 * id from the constructor, so each instance is bound to a single pipeline.
 */
using BatMobile.Export.Jobs;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.Export
{
    public class ExportJobsService : ElementsServiceBase
    {
        private static readonly string JOBS = "jobs";

        protected string _exportPipelineId;

        protected override string RelativeUrl => UrlBuilder.Combine("/exportservices/", JOBS, _exportPipelineId);

        public ExportJobsService(string exportPipelineId)
        {
            _exportPipelineId = exportPipelineId;
        }

        public async Task<ExportJob> GetJobAsync(string jobId)
        {
            return await GetAsync<ExportJob>(jobId);
        }
    }
}
