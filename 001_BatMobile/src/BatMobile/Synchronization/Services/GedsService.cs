/*
 * Site-scoped service for GED documents. It lists them through the inherited get-all paging and
 * builds the key and v2 relative URL for a document's last attachment.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.GED.Docs;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services
{
    public class GedsService : SiteServiceBase
    {
        private static readonly string GEDS = "geds";
        private static readonly string V2 = "v2";

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, GEDS);

        public GedsService(string siteId) : base(siteId)
        {
        }

        public async Task<Rows<MyBaseDoc>> GetDocumentsAsync(bool includeDoc = true, int fromSequence = 0, bool shouldChunk = false)
        {
            return await GetAllAsync<MyBaseDoc>(includeDoc, fromSequence, shouldChunk);
        }

        /// <summary>
        /// The key combines the document id, "attachment" and the last attachment's key; a document
        /// with no attachments gets an empty final segment.
        /// </summary>
        public string GetAttachmentKey(MyBaseDoc myBaseDoc) => UrlBuilder.Combine(new[] { myBaseDoc.Id, "attachment", myBaseDoc.Attachments.GetAll().Any() ? myBaseDoc.Attachments.GetAll().Last().Key : string.Empty });

        public string GetAttachmentRelativeUrl(MyBaseDoc myBaseDoc) => UrlBuilder.Combine(RelativeUrl, V2, GetAttachmentKey(myBaseDoc));
    }
}
