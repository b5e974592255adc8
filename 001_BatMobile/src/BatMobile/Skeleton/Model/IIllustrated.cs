/*
 * Contract for a picturable document with an Id and attachments. The JSON properties keep typed
 * attachments under "attachments" apart from raw JObject payloads under "_attachments" and
 * "files". Methods get, add, remove, clear and replace PieceJointe entries, report whether
 * attachments are online, and return the document's DocumentBaseService.
 */
using BatMobile.CouchDB.Attachments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace BatMobile.Skeleton.Model
{
    public interface IIllustrated : IPicturable
    {
        string Id
        {
            get;
        }

        [JsonProperty("attachments")]
        IAttachments Attachments
        {
            get;
            set;
        }

        /// <summary>
        /// Raw JObject tied to the underscore-prefixed key, kept apart from the typed Attachments
        /// property above.
        /// </summary>
        [JsonProperty("_attachments")]
        JObject AttachmentsDto
        {
            get;
            set;
        }

        [JsonProperty("files")]
        JObject FilesDto
        {
            get;
            set;
        }

        IEnumerable<PieceJointe> GetPieceJointes();

        void AddPieceJointe(PieceJointe pj);

        void RemovePieceJointe(PieceJointe pj);

        void RemovePieceJointes();

        void ReplacePieceJointe(PieceJointe oldPJ, PieceJointe newPJ);

        bool IsAttachmentsOnline();

        BatMobile.Synchronization.Services.DocumentBaseService GetDocumentService();
    }
}
