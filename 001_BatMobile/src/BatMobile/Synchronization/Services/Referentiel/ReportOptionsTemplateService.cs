/*
 * Commits a single ReportOptionsTemplateModel through the document service, adding a "$type"
 * property as the first member of the serialized JSON.
 */
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Utils;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class ReportOptionsTemplateService : DocumentBaseService
    {
        public ReportOptionsTemplateService(ReportOptionsTemplateModel document) : base(document)
        {
        }

        protected override JObject SerializeDocumentForCommit()
        {
            JObject serializedDocument = base.SerializeDocumentForCommit();

            // Falls back to the CLR type name when the document has no serial type name.
            serializedDocument.AddFirst(new JProperty("$type", _document.GetSerialTypeName() ?? _document.GetType().Name));

            return serializedDocument;
        }
    }
}
