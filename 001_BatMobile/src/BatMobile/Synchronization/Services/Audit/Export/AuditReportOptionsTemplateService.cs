/*
 * Commits an audit report options template through DocumentBaseService and changes only one thing:
 * the serialized body starts with a type property.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Audit.Elements.Options;
using BatMobile.Synchronization.Services.PlanInfos;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.Audit.Export
{
    public class AuditReportOptionsTemplateService : DocumentBaseService
    {
        public AuditReportOptionsTemplateService(AuditReportOptionsTemplateModel document) : base(document)
        {
        }

        protected override JObject SerializeDocumentForCommit()
        {
            var serializedDocument = base.SerializeDocumentForCommit();
            // AddFirst puts "$type" ahead of every other property. Its value is the serial type
            // name, or the class name when that is null.
            serializedDocument.AddFirst(new JProperty("$type", _document.GetSerialTypeName() ?? _document.GetType().Name));
            
            return serializedDocument;
        }
    }
}
