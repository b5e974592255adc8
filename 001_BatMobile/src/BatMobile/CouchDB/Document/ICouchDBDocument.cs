using System;
using Newtonsoft.Json;

namespace BatMobile.CouchDB.Document
{
    /// <summary>
    /// Base shape of a synced CouchDB document; _id and _rev use CouchDB's reserved field names.
    /// </summary>
    public interface ICouchDBDocument
    {
        /// <summary>
        /// Id of the document (if null, it is a new document)
        /// </summary>
        [JsonProperty("_id")]
        string Id { get; set; }

        /// <summary>
        /// Revision of the document (if null, it is a new document)
        /// </summary>
        [JsonProperty("_rev")]
        string Revision { get; set; }

        /// <summary>
        /// Date UTC of the document revision (if null, it is a new document)
        /// </summary>
        [JsonProperty("date_revision")]
        DateTime DateRevision { get; set; }

        /// <summary>
        /// Person UID of the document last editor (if null, it is a new document)
        /// </summary>
        [JsonProperty("last_editor")]
        string LastEditor { get; set; }

        /// <summary>
        /// Action of the document (creating, update, deletion)
        /// </summary>
        [JsonProperty("action_flag")]
        ActionFlag ActionFlag { get; set; }

        /// <summary>
        /// Version of the document (this is the version of the app)
        /// </summary>
        [JsonProperty("version")]
        string Version { get; set; }

        /// <summary>
        /// Path of this document relative to the web service base address.
        /// </summary>
        string GetWebServiceRelativeURI();

        bool IsNew();
    }
}
