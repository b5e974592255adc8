/*
 * Reads a single export pipeline by passing its id to GetAsync on the "pipelines" route. Unlike
 * AllExportPipelinesService, it returns one ExportPipelineDto.
 */
using BatMobile.Export.Jobs;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.Export
{
    public class ExportPipelinesService : ElementsServiceBase
    {
        protected static readonly string PIPELINES = "pipelines";
        protected override string RelativeUrl => UrlBuilder.Combine("/exportservices/", PIPELINES);

        public async Task<ExportPipelineDto> GetPipelineAsync(string pipelineId)
        {
            return await GetAsync<ExportPipelineDto>(pipelineId);
        }
    }
}
