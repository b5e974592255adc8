/*
 * Retries a saved reserves export. It creates a ReservesExportService from the pipeline's export
 * type, root id and ContainerId tag, and hands it to ExportHelper.TryExportAsync with Options cast
 * to ReserveExportsOptions. A non-matching options type is passed as null.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Export;
using BatMobile.Export.Jobs;
using BatMobile.Services;
using BatMobile.Synchronization.Services.Export;

namespace BatMobile.Site.Reserve.Export.Jobs
{
    public class ReservesExportPipelineViewModel : ExportPipelineViewModelBase
    {
        public ReservesExportPipelineViewModel(ReservesExportPipeline pipeline, ReportsInboxViewModel inboxVM) : base(pipeline, inboxVM)
        {
        }

        protected override async Task<HandleWebServiceStatus> RetryExportPipelineAsync()
        {
            return await ExportHelper.TryExportAsync<ReserveExportsOptions>(
                () => new ReservesExportService(Model.ExportType, Model.IdRoot, Model.GetTagFromContainer(ExportPipelineTag.ContainerId)),
                Model.Options as ReserveExportsOptions);
        }
    }
}
