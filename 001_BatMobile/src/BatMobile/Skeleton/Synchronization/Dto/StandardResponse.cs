/*
 * Models a single-document response with id, revision, message, status code and optional document.
 * The generic form types the document as T instead of ICouchDBDocument.
 */
using BatMobile.CouchDB.Document;
using Newtonsoft.Json;

namespace BatMobile.Skeleton.Synchronization.Dto
{
    public class StandardResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("rev")]
        public string Rev { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("doc")]
        public ICouchDBDocument? Doc { get; set; }
    }

    /// <summary>
    /// Same fields as StandardResponse, but "doc" is deserialized into T.
    /// </summary>
    public class StandardResponse<T>
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("rev")]
        public string Rev { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("doc")]
        public T Doc { get; set; }
    }
}
