/*
 * Holds one per-document entry of a CouchDB bulk operation response, read by Newtonsoft.Json from
 * its id, rev, error, reason and doc fields.
 */
using BatMobile.CouchDB.Document;
using BatMobile.Skeleton.Synchronization.Bulk;
using Newtonsoft.Json;

namespace BatMobile.Skeleton.Synchronization.Dto
{
    public class BulkDocumentOperationResult
    {
        [JsonProperty("id")]
        public string? Id { get; set; }

        [JsonProperty("rev")]
        public string? Rev { get; set; }

        [JsonProperty("error")]
        public string? Error { get; set; }

        [JsonProperty("reason")]
        public string? Reason { get; set; }

        [JsonProperty("doc")]
        public ICouchDBDocument? Doc { get; set; }

        /// <summary>
        /// Recomputed from Error on each read and not serialized; StringToBulkError decides how
        /// null or unrecognized text maps.
        /// </summary>
        [JsonIgnore]
        public BulkError BulkError => Error.StringToBulkError();

        public bool IsErrorResponse()
        {
            // An empty error string counts as success.
            return !string.IsNullOrEmpty(Error);
        }
    }
}
