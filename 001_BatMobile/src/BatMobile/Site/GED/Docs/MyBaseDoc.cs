/*
 * Holds a document with file attachments that is mapped both to JSON through Json.NET and to an
 * SQLite row. After JSON deserialization, OnDeserialized makes sure Attachments exists, and
 * PrepareAttachments rebuilds it from either the "files" or the "_attachments" object. For the
 * database, BeforeSaving writes Attachments into FilesAttachmentsBlob and Initialize restores it,
 * so Initialize has to run on a loaded row before Attachments is read. Save and SaveForImport pass
 * the document to GenericSaver only when it has an Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.CouchDB.Attachments;
using BatMobile.Database;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using BatMobile.Synchronization.Services;

namespace BatMobile.Site.GED.Docs
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class MyBaseDoc : ISavable
    {
        #region consts
        /// <summary>
        /// JSON key for each attachment's size, read in both the "files" format and the
        /// "_attachments" format.
        /// </summary>
        public const string DOC_LENGTH = "length";
        #endregion consts

        /// <summary>
        /// Left out of JSON but not marked Ignore, so SQLite still maps it to a column.
        /// </summary>
        [JsonIgnore]
        public string FileName { get; set; }

        /// <summary>
        /// False when Attachments is null, because null?.Count gives a null int and null &gt; 0 is
        /// false. True only when at least one entry exists.
        /// </summary>
        [JsonIgnore, Ignore]
        public bool HasAttachment => Attachments?.Count > 0;

        /// <summary>
        /// Returns 0 instead of reading Count when Attachments is null or empty.
        /// </summary>
        [JsonIgnore, Ignore]
        public int NbAttachment
        {
            get
            {
                if (HasAttachment)
                {
                    return Attachments.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Serves as both the SQLite primary key and the JSON _id. Save and SaveForImport do
        /// nothing while it is null or whitespace.
        /// </summary>
        [PrimaryKey, JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("_rev")]
        public string Rev { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }

        /// <summary>
        /// Holds Attachments in serialized form for the database. BeforeSaving fills it and
        /// Initialize reads it back. It is kept out of JSON.
        /// </summary>
        [JsonIgnore, Column("FilesAttachmentsBlob")]
        public string FilesAttachmentsBlob { get; set; }

        /// <summary>
        /// Json.NET fills this even though it is private, because it carries JsonProperty. Ignore
        /// keeps it out of the table. When present, it wins over AttachmentsDto.
        /// </summary>
        [JsonProperty("files"), Ignore]
        private JObject FilesDto { get; set; }

        [JsonProperty("_attachments"), Ignore]
        private JObject AttachmentsDto { get; set; }

        [Ignore]
        public virtual IAttachments Attachments { get; set; }
        
        [JsonIgnore, Column("AttachmentsBlob")]
        public string DeprecatedAttachmentsBlob { get; set; }

        [JsonProperty("AttachmentName")]
        public string AttachmentName { get; set; }

        [JsonProperty("AttachmentType")]
        public string AttachmentType { get; set; }

        [JsonProperty("AttachmentCreationTime")]
        public DateTime AttachmentCreationTime { get; set; }

        [JsonProperty("RelativePath")]
        public string RelativePath { get; set; }

        /// <summary>
        /// Read from JSON "ancestorId". It is passed to GedsService to build the attachment key and
        /// URL.
        /// </summary>
        [JsonProperty("ancestorId")]
        public string IdRoot { get; set; }

        [JsonProperty("LastModificationTime")]
        public DateTime LastModificationTime { get; set; }

        [JsonProperty("SignatureState")]
        public SignatureState SignatureState { get; set; }

        /// <summary>
        /// Takes the Length of the last entry returned by Attachments.GetAll(), cast to
        /// DefaultAttachmentStub. With several attachments, only that last one counts. With none,
        /// the result is 0.
        /// </summary>
        [JsonIgnore, Ignore]
        public long FileSize
        {
            get
            {
                if (HasAttachment)
                {
                    var stub = (DefaultAttachmentStub)Attachments.GetAll().Last().Value;
                    return stub.Length;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Runs after Json.NET has filled the object. Attachments is made non-null first, so it
        /// stays usable when the JSON had no attachment data and PrepareAttachments leaves it
        /// alone.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            Attachments = Attachments ?? new FileAttachments();
            PrepareAttachments();
        }

        /// <summary>
        /// Adds the two string lengths. For example, RelativePath "docs" (4) and AttachmentName
        /// "x.pdf" (5) give 9. Both strings must be non-null here.
        /// </summary>
        public override int GetHashCode()
        {
            return RelativePath.Length + AttachmentName.Length;
        }

        /// <summary>
        /// Each call builds a new GedsService for IdRoot and delegates the key computation to it.
        /// The URI method below works the same way.
        /// </summary>
        public string GetAttachmentKey() => new GedsService(IdRoot).GetAttachmentKey(this);

        public string GetAttachmentWebServiceRelativeURI() => new GedsService(IdRoot)
            .GetAttachmentRelativeUrl(this);


        /// <summary>
        /// Must run before the row is written, so that FilesAttachmentsBlob matches the current
        /// Attachments.
        /// </summary>
        public async Task BeforeSaving(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            this.FilesAttachmentsBlob = await serializer.SerializeAsync(this.Attachments, null);
        }

        /// <summary>
        /// If the blob deserializes to null, Attachments falls back to an empty FileAttachments, so
        /// it is never null after loading.
        /// </summary>
        public async Task Initialize(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            var attachments = await serializer.DeserializeFromInternalObjectAsync<FileAttachments>(this.FilesAttachmentsBlob, null);
            this.Attachments = attachments ?? new FileAttachments();
        }

        public async Task Save()
        {
            if(!string.IsNullOrWhiteSpace(this.Id))
            {
                await GenericSaver.Save(this).NoSync();
            }
        }

        public async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(this.Id))
            {
                await GenericSaver.SaveForImport(this, null).NoSync();
            }
        }

        /// <summary>
        /// The two formats use different keys: "files" stores the revision under "revision" and has
        /// a "path" map, while "_attachments" uses "revpos" and carries a "digest". Only one of the
        /// two is read, and "files" comes first.
        /// </summary>
        public void PrepareAttachments()
        {
            List<IAttachment> attachmentsFromWebService = new List<IAttachment>();
            if (this.FilesDto != null)
            {
                foreach (KeyValuePair<string, JToken> file in this.FilesDto)
                {
                    attachmentsFromWebService.Add(new DefaultAttachmentStub()
                    {
                        FileName = file.Key,
                        ContentType = file.Value.Value<string>("content_type"),
                        RevPos = file.Value.Value<int>("revision"),
                        Length = file.Value.Value<int>(DOC_LENGTH),
                        Path = file.Value["path"].ToObject<Dictionary<string, string>>()
                    });
                }
            }
            else if (this.AttachmentsDto != null)
            {
                foreach (KeyValuePair<string, JToken> file in this.AttachmentsDto)
                {
                    // The stub is built through ICouchDBAttachmentStub and then cast to
                    // IAttachment, so DefaultAttachmentStub has to implement both interfaces.
                    ICouchDBAttachmentStub attachment = new DefaultAttachmentStub()
                    {
                        FileName = file.Key,
                        ContentType = file.Value.Value<string>("content_type"),
                        RevPos = file.Value.Value<int>("revpos"),
                        Digest = file.Value.Value<string>("digest"),
                        Length = file.Value.Value<int>(DOC_LENGTH)
                    };

                    attachmentsFromWebService.Add((IAttachment)attachment);
                }
            }

            // Attachments is replaced only when at least one stub was built. Otherwise the
            // existing value stays, such as the empty set from OnDeserialized. Stubs are keyed by
            // file name through AddStub.
            if (attachmentsFromWebService.Any())
            {
                if (attachmentsFromWebService != null)
                {
                    this.Attachments = new FileAttachments();
                    foreach (var attachment in attachmentsFromWebService)
                    {
                        this.Attachments.AddStub(attachment.FileName, attachment);
                    }
                }
            }
        }
    }
}
