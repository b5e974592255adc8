using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Attachments;
using BatMobile.CouchDB.Document;
using BatMobile.Services;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using SolbeRia.PCL.ResourceBringer;
using Newtonsoft.Json.Linq;

namespace BatMobile.Skeleton.Model
{
    public static partial class IIllustratedExtensions
    {
        /// <summary>
        /// Uploads only the stubs flagged ToUpdate, one after another, and returns the document with
        /// the revision of the last upload. A failed upload throws; stubs uploaded before it keep their
        /// new flags. If Attachments is null, it returns a response with no document.
        /// </summary>
        public static async Task<StandardResponse<IIllustrated>> CommitAttachments(this IIllustrated iIllustratedDoc)
        {
            if (iIllustratedDoc.Attachments != null)
            {
                var attList = iIllustratedDoc.Attachments.GetAll().Where(kv =>
                {
                    var at = kv.Value as ICouchDBAttachmentStub;
                    return at != null && at.ActionFlag == ActionFlag.ToUpdate;
                }).ToList();

                StandardResponse<IIllustrated> res = null;
                foreach (KeyValuePair<string, IAttachment> kv in attList)
                {
                    if (!(kv.Value is ICouchDBAttachmentStub attStub))
                    {
                        continue;
                    }

                    // The file to send is the local copy kept in the resource cache.
                    var file = await ResourceBringerService.Instance.BringResourceFileAsync(iIllustratedDoc.GetAttachmentKey(attStub.FileName),
                        iIllustratedDoc.GetAttachmentWebServiceRelativeURI(attStub.FileName), ResourceOutputFormat.ORIGINAL).NoSync();
                    var service = (iIllustratedDoc as DocumentBase)?.GetDocumentService() as IllustratedDocumentBaseService;
                    // A failed upload throws, so stubs uploaded before the failure keep their new flags.
                    res = await service.CreateAttachmentAsync(attStub, file.ResourcePath).NoSync();
                    attStub.ActionFlag = ActionFlag.None;
                }

                return new StandardResponse<IIllustrated>
                {
                    Doc = iIllustratedDoc,
                    Rev = res?.Rev
                };
            }
            else
            {
                return new StandardResponse<IIllustrated>
                {
                    Doc = default,
                    Message = "Debug, out of use?"
                };
            }
        }
    }
}
