using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Attachments;
using BatMobile.CouchDB.Document;
using BatMobile.Services;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Utils;
using Newtonsoft.Json.Linq;

namespace BatMobile.Skeleton.Model
{
    public static class IIllustratedExtention
    {
        /// <summary>
        /// Clears from the cache every attachment the old document had whose file name is missing
        /// from the new document. Attachments are matched by file name only, so a file kept under
        /// the same name with new content is not cleared here.
        /// </summary>
        public static async Task UpdateExt(this IIllustrated iIllustratedDoc, IIllustrated iIllustratedOldDoc)
        {
            var pjsToRemoveFrom = iIllustratedOldDoc.GetPieceJointes();
            List<string> newPjsFileNames = iIllustratedDoc.GetPieceJointes()
                .Select(pj => pj.FileName)
                .ToList();
            foreach (var pj in pjsToRemoveFrom.Where(pj => !newPjsFileNames.Contains(pj.FileName)))
            {
                await ResourceBringerService.Instance.DeleteFileFromCacheAllFormatsAsync(iIllustratedDoc.GetAttachmentKey(pj.FileName));
            }
        }

        /// <summary>
        /// Rebuilds Attachments from the raw CouchDB attachment JSON. Each key is a file name, and
        /// its value holds content_type, revpos, digest and length.
        /// </summary>
        public static void PrepareAttachments(this IIllustrated iIllustratedDoc)
        {
            var attList = new List<ICouchDBAttachmentStub>();
            if (iIllustratedDoc.AttachmentsDto != null)
            {
                foreach (KeyValuePair<string, JToken> kv in iIllustratedDoc.AttachmentsDto)
                {
                    ICouchDBAttachmentStub at = new DefaultAttachmentStub
                    {
                        FileName = kv.Key,
                        ContentType = kv.Value.Value<string>("content_type"),
                        RevPos = kv.Value.Value<int>("revpos"),
                        Digest = kv.Value.Value<string>("digest"),
                        Length = kv.Value.Value<int>("length")
                    };

                    attList.Add(at);
                }
            }

            // Attachments is replaced only when at least one stub was read. A null or empty DTO
            // leaves the current collection untouched rather than clearing it.
            if (attList.Any() && attList != null)
            {
                iIllustratedDoc.Attachments = new FileAttachments();
                foreach (ICouchDBAttachmentStub at in attList)
                {
                    iIllustratedDoc.Attachments.AddStub(at.FileName, (IAttachment)at);
                }
            }
        }

        /// <summary>
        /// Uploads only the stubs flagged ToUpdate, one after another. It stops at the first failed
        /// upload and returns that response, and stubs uploaded before the failure keep their new
        /// flags. If Attachments is null, it returns a failure with null Content.
        /// </summary>
        public static async Task<StandardResponse<IIllustrated>> CommitAttachments(this IIllustrated iIllustratedDoc)
        {
            if (iIllustratedDoc.Attachments != null)
            {
                var attList = iIllustratedDoc.Attachments.Where(kv =>
                {
                    var at = kv.Value as ICouchDBAttachmentStub;
                    return at != null && at.ActionFlag == ActionFlag.ToUpdate;
                });

                foreach (KeyValuePair<string, IAttachment> kv in attList)
                {
                    if (!(kv.Value is ICouchDBAttachmentStub attStub))
                    {
                        continue;
                    }

                    var modelDoc = iIllustratedDoc as ISynchronizable;
                    string url = string.Format("{0}/{1}/{2}/{3}", iIllustratedDoc.GetType().FullName, modelDoc.Id, modelDoc.Db,
                        attStub.FileName);

                    StandardResponse<IIllustrated> res = await ResourceBringerService.Instance.UploadPJAsyncT(attStub, url).NoSync();
                    if (res.IsSuccess)
                    {
                        // Takes the flag from the document returned by the server, so the local
                        // stub matches the server's state.
                        kv.Value.ActionFlag = res.Content.GetAttachment(attStub.FileName).ActionFlag;
                    }
                    else
                    {
                        return res;
                    }
                }

                return new StandardResponse<IIllustrated>
                {
                    Content = iIllustratedDoc,
                    FullException = null,
                    IsSuccess = true,
                    ErrorMessage = ""
                };
            }
            else
            {
                return new StandardResponse<IIllustrated>
                {
                    Content = null,
                    FullException = null,
                    IsSuccess = false,
                    ErrorMessage = "Debug, out of use?"
                };
            }
        }
    }
}
