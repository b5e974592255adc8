/*
 * Adapts the shared export pipeline view model to audit element exports. A retry builds a new
 * AuditElementsExportService from the pipeline's root id and container tag. It then hands the
 * service and the pipeline's options to ExportHelper.TryExportAsync.
 */
using System;
using System.Threading.Tasks;

using BatMobile.Export;
using BatMobile.Export.Jobs;
using BatMobile.Services;
using BatMobile.Synchronization.Services.Audit.Export;
using BatMobile.Synchronization.Services.Export;

namespace BatMobile.Site.Audit.Elements.Jobs
{
    public class AuditElementsExportPipelineViewModel : ExportPipelineViewModelBase
    {
        public AuditElementsExportPipelineViewModel(AuditElementsExportPipeline pipeline, ReportsInboxViewModel inboxVM)
            : base(pipeline, inboxVM)
        {
        }

        protected override async Task<HandleWebServiceStatus> RetryExportPipelineAsync()
        {
            return await ExportHelper.TryExportAsync<AuditExportsOptionsDto>(
                () => new AuditElementsExportService(Model.IdRoot, Model.GetTagFromContainer(ExportPipelineTag.ContainerId)),
                Model.Options as AuditExportsOptionsDto);
        }
    }
}
