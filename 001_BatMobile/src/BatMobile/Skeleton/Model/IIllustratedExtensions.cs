/*
 * Extension methods on IIllustrated keep a document's attachment stubs and its locally cached
 * files in step. PrepareAttachments turns the document's raw JSON attachment maps into stubs held
 * in its Attachments collection, reading the created/modified map before the pulled CouchDB one.
 * UpdateExt compares an edited document with its previous state and clears cached files for
 * attachments that have disappeared.
 */
using BatMobile.CouchDB.Attachments;
using BatMobile.CouchDB.Document;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Services;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Synchronization.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Model
{
    public static partial class IIllustratedExtensions
    {
        /// <summary>
        /// Takes cares deleting from the local cache stored files whose attachment was deleted
        /// </summary>
        /// <param name="iIllustratedDoc"></param>
        /// <param name="iIllustratedOldDoc"></param>
        /// <returns></returns>
        public static async Task UpdateExt(this IIllustrated iIllustratedDoc, IIllustrated iIllustratedOldDoc)
        {
            // Deletions below are awaited one at a time, and each cache key comes from the new
            // document combined with the removed file name.
            IEnumerable<PieceJointe> oldPjs = iIllustratedOldDoc.GetPieceJointes();
            // Names are gathered into a list once so each old attachment is checked against it;
            // old a.jpg and b.jpg against new b.jpg clears only a.jpg's cached formats.
            List<string> newPjsFileNames = iIllustratedDoc.GetPieceJointes().Select(pj => pj.FileName).ToList();
            // exclude the oldPj with the same name as the new one because the new one is not 
            //new and is not supposed to be removed from resourceBringer
            foreach (var pj in oldPjs.Where(pj => !newPjsFileNames.Contains(pj.FileName)))
            {
                //delete from cache
                await ResourceBringerService.Instance.DeleteFileFromCacheAllFormatsAsync(iIllustratedDoc.GetAttachmentKey(pj.FileName));
            }
        }

        /// <summary>
        /// If neither map yields an entry, the existing Attachments value is left untouched rather
        /// than cleared.
        /// </summary>
        public static void PrepareAttachments(this IIllustrated iIllustratedDoc)
        {
            List<IAttachment> attachments = new List<IAttachment>();

            // Utilisé lors de la création et modification
            if (iIllustratedDoc.FilesDto != null)
            {
                // These entries store their revision under "revision" and carry a "path"
                // dictionary; this map wins whenever it is non-null, even if AttachmentsDto is
                // also set.
                foreach (KeyValuePair<string, JToken> kv in iIllustratedDoc.FilesDto)
                {
                    attachments.Add(new DefaultAttachmentStub()
                    {
                        FileName = kv.Key,
                        ContentType = kv.Value.Value<string>("content_type"),
                        RevPos = kv.Value.Value<int>("revision"),
                        Length = kv.Value.Value<int>("length"),
                        Path = kv.Value["path"].ToObject<Dictionary<string, string>>()
                    });
                }
            }
            // Utilisé lors du PULL (Get)
            else if (iIllustratedDoc.AttachmentsDto != null)
            {
                // Pulled entries use "revpos" and "digest" instead and carry no path.
                foreach (KeyValuePair<string, JToken> kv in iIllustratedDoc.AttachmentsDto)
                {
                    ICouchDBAttachmentStub attachmentCouchDBStub = new DefaultAttachmentStub()
                    {
                        FileName = kv.Key,
                        ContentType = kv.Value.Value<string>("content_type"),
                        RevPos = kv.Value.Value<int>("revpos"),
                        Digest = kv.Value.Value<string>("digest"),
                        Length = kv.Value.Value<int>("length")
                    };
                    attachments.Add(attachmentCouchDBStub);
                }
            }

            if (attachments.Any())
            {
                if (attachments != null)
                {
                    // A fresh collection replaces any earlier one, so repeated calls do not
                    // accumulate stubs; each stub is keyed by its file name.
                    iIllustratedDoc.Attachments = new FileAttachments();
                    foreach (IAttachment attachment in attachments)
                    {
                        iIllustratedDoc.Attachments.AddStub(attachment.FileName, attachment);
                    }
                }
            }

        }
    }
}
