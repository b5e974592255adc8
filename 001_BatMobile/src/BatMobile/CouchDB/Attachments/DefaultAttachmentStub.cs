/*
 * Holds the metadata of one CouchDB document attachment as a serializable stub, and Clone copies
 * it so that changing the copy leaves the source untouched.
 */
using BatMobile.CouchDB.Document;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BatMobile.CouchDB.Attachments
{
    [Serializable]
    public class DefaultAttachmentStub : ICouchDBAttachmentStub
    {
        /// <summary>
        /// TypeNameHandling.None stops Json.NET from writing or reading type names for this
        /// dictionary.
        /// </summary>
        [JsonProperty( TypeNameHandling = TypeNameHandling.None )]
        public Dictionary<string, string> Path { get; set; } = new Dictionary<string, string>();
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public int RevPos { get; set; }
        public string Digest { get; set; }
        public int Length { get; set; }
        public bool Stub { get; set; }
        public ActionFlag ActionFlag { get; set; }

        /// <summary>
        /// Path gets a new dictionary of immutable strings, so the copy shares nothing mutable; a
        /// null Path stays null.
        /// </summary>
        public IAttachment Clone()
        {
            return new DefaultAttachmentStub()
            {
                FileName = FileName,
                ContentType = ContentType,
                RevPos = RevPos,
                Digest = Digest,
                Length = Length,
                Stub = Stub,
                ActionFlag = ActionFlag,
                Path = Path == null ? null : new Dictionary<string, string>( Path )
            };
        }
    }
}
