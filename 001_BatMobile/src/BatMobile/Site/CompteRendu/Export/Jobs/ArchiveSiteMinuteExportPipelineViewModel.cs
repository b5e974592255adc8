/*
 * Retries an archived site-minute export. The lambda builds a SiteMinuteHistoryExportService from
 * the pipeline's IdRoot and container-id tag, so the service exists only if TryExportAsync calls
 * the factory. The pipeline's options go along too; the as cast yields null when Options holds
 * some other type.
 */
namespace BatMobile.Site.CompteRendu.Export.Jobs
{
    using BatMobile.Export;
    using BatMobile.Export.Jobs;
    using BatMobile.Services;
    using BatMobile.Site.CompteRendu.Export;
    using BatMobile.Site.CompteRendu.Export.Options;
    using BatMobile.Synchronization.Services.Export;
    using System.Threading.Tasks;

    public class ArchiveSiteMinuteExportPipelineViewModel : ExportPipelineViewModelBase
    {
        public ArchiveSiteMinuteExportPipelineViewModel(ArchiveSiteMinuteExportPipeline pipeline, ReportsInboxViewModel inboxVM)
            : base(pipeline, inboxVM)
        {
        }

        protected override async Task<HandleWebServiceStatus> RetryExportPipelineAsync()
        {
            return await ExportHelper.TryExportAsync(
                    () => new SiteMinuteHistoryExportService(Model.IdRoot, Model.GetTagFromContainer(ExportPipelineTag.ContainerId)),
                    Model.Options as ArchiveSiteMinuteExportsOptionsDto);
        }
    }
}
