/*
 * Commits archived minute data as a document whose serialized form starts with a "$type" property.
 * T only chooses that name: the value is typeof(T).Name, which carries no namespace.
 */
using BatMobile.Skeleton.Model;
using BatMobile.Site.CompteRendu.Models.Archive;
using BatMobile.Synchronization.Services.PlanInfos;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.Minute
{
    public class SiteMinuteArchivedSectionService<T> : DocumentBaseService where T : IArchivedMinuteData
    {
        public SiteMinuteArchivedSectionService(DocumentBase document) : base(document)
        {
        }

        protected override JObject SerializeDocumentForCommit()
        {
            var serializedDocument = base.SerializeDocumentForCommit();
            serializedDocument.AddFirst(new JProperty("$type", typeof(T).Name));
            
            return serializedDocument;
        }
    }
}
