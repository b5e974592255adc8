/*
 * Retries a live site-minute export. A factory lambda builds a SiteMinuteExportService from the
 * pipeline's IdRoot and container-id tag and passes it to ExportHelper.TryExportAsync. The options
 * are cast to SiteMinuteExportsOptionsDto, and the cast gives null for any other type.
 */
namespace BatMobile.Site.CompteRendu.Export.Jobs
{
    using BatMobile.Export;
    using BatMobile.Export.Jobs;
    using BatMobile.Services;
    using BatMobile.Site.CompteRendu.Export.Options;
    using BatMobile.Synchronization.Services.Export;
    using System.Threading.Tasks;

    public class SiteMinuteExportPipelineViewModel : ExportPipelineViewModelBase
    {
        public SiteMinuteExportPipelineViewModel(SiteMinuteExportPipeline pipeline, ReportsInboxViewModel inboxVM)
            : base(pipeline, inboxVM)
        {
        }

        protected override async Task<HandleWebServiceStatus> RetryExportPipelineAsync()
        {
            return await ExportHelper.TryExportAsync(
                    () => new SiteMinuteExportService(Model.IdRoot, Model.GetTagFromContainer(ExportPipelineTag.ContainerId)),
                    Model.Options as SiteMinuteExportsOptionsDto);
        }
    }
}
