/*
 * Extends the document service with attachment calls for illustrated documents: deleting an
 * attachment by file name and uploading a file as a new attachment. The attachment URLs are
 * templates built on ItemRelativeUrl, and string.Format fills them with the attachment id.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Attachments;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SDK.Utils;
using BatMobile.Utils;

namespace BatMobile.Synchronization.Services
{
    public class IllustratedDocumentBaseService : DocumentBaseService
    {
        #region AttachmentService

        protected virtual string AttachmentRelativeUrl => UrlBuilder.Combine(new[] { ItemRelativeUrl, "attachment", "{0}" });
        protected virtual string CreateAttachmentRelativeUrl => UrlBuilder.Combine(new[] { ItemRelativeUrl, "attachment", "create" });

        /// <summary>
        /// A document that is not a DocumentBase reaches the base as null.
        /// </summary>
        public IllustratedDocumentBaseService(IIllustrated document) : base(document as DocumentBase)
        {
           
        }

        public async Task<StandardResponse<IIllustrated>> DeleteAttachmentAsync(string fileName)
        {
            return await DeleteAsync<StandardResponse<IIllustrated>>(GetRealAttachmentServiceUrl(fileName));
        }

        public async Task<StandardResponse<IIllustrated>> CreateAttachmentAsync(ICouchDBAttachmentStub attachment, string filePath)
        {
            var parameters = WSConsts.GetQueryParams(WSConsts.GetQueryParam("attachmentid", attachment.FileName));
            // Sends the tag of the first attached piece whose file name matches exactly (ordinal
            // comparison) as an extra query parameter. No match, or a null tag, leaves the
            // parameter out.
            var tag = (_document as IIllustrated).GetPieceJointes().FirstOrDefault(pj => string.Equals(pj.FileName, attachment.FileName))?.Tag;

            if (tag != null) {
                parameters.Add(WSConsts.GetQueryParam("tag", tag));
            }

            // Uploads the file at filePath with the stub's content type, with the file name as
            // attachmentid.
            return await PutFileAsync<StandardResponse<IIllustrated>>(filePath, GetRealCreateAttachmentServiceUrl(attachment.FileName), attachment.ContentType, parameters).NoSync();
        }

        /// <summary>
        /// Combines the document id, "attachment" and attachmentId.
        /// </summary>
        public virtual string GetAttachmentKey(string attachmentId) => UrlBuilder.Combine(new[] { _document.Id, "attachment", attachmentId });

        public string GetRealAttachmentServiceUrl(string attachmentId) => string.Format(AttachmentRelativeUrl, attachmentId);

        public string GetRealCreateAttachmentServiceUrl(string attachmentId) => string.Format(CreateAttachmentRelativeUrl, attachmentId);

        #endregion
    }
}
