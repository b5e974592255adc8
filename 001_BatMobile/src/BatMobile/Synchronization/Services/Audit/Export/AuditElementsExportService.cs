/*
 * Starts an audit elements export for one audit module. ExportAsync converts the options to a JSON
 * object with the shared serializer from SerializerProvider, passes it to PutAsync and returns the
 * ExportPipelineDto it reads back. The route combines the export-services root, "audit", the site
 * id and the audit module id given to the constructor.
 */
using System.Threading.Tasks;
using BatMobile.Skeleton.Spaces;
using BatMobile.Site.Audit.Elements;
using BatMobile.Skeleton;
using BatMobile.SDK.Utils;
using BatMobile.Export.Jobs;
using BatMobile.Synchronization.Services.Export;
using Newtonsoft.Json.Linq;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Audit.Export
{
    public class AuditElementsExportService : SpacedService, IExportService<AuditExportsOptionsDto>
    {
        private readonly string _siteId;
        private readonly string _auditModuleId;

        protected override string RelativeUrl => UrlBuilder.Combine("/exportservices/", "audit", _siteId, _auditModuleId);
        
        public AuditElementsExportService(string siteId, string auditModuleId) : base(null)
        {
            _siteId = siteId;
            _auditModuleId = auditModuleId;
        }

        public async Task<ExportPipelineDto> ExportAsync(AuditExportsOptionsDto options)
        {
            return await PutAsync<ExportPipelineDto>(JObject.FromObject(options, SerializerProvider.GetSerializer().Serializer));
        }
    }
}
