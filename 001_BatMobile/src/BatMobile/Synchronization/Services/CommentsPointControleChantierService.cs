/*
 * Points commit and attachment calls for a CommentsPointControleChantier document at update,
 * attachment/{0} and attachment/create under the document's RelativeUrl.
 */
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services
{
    public class CommentsPointControleChantierService : IllustratedDocumentBaseService
    {
        public CommentsPointControleChantierService(CommentsPointControleChantier document) : base(document)
        {

        }

        protected override string CommitRelativeUrl => UrlBuilder.Combine(RelativeUrl, "update");
        protected override string AttachmentRelativeUrl => UrlBuilder.Combine(RelativeUrl, "attachment", "{0}");
        protected override string CreateAttachmentRelativeUrl => UrlBuilder.Combine(RelativeUrl, "attachment", "create");

        /// <summary>
        /// Keys an attachment by the id from GetPointControleChantierId, then comments/attachment,
        /// then the attachment id; it does not use the document's own id.
        /// </summary>
        public override string GetAttachmentKey(string attachmentId) => UrlBuilder.Combine((_document as CommentsPointControleChantier).GetPointControleChantierId(), "/comments", "attachment", attachmentId);
    }
}
