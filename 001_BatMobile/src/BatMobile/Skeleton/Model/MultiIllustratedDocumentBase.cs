/*
 * Base for documents that carry an ordered list of pictures plus an attachment registry, and keeps
 * the two in step. Every add or remove on Photos also adds, removes or marks a stub in
 * Attachments, keyed by the picture's file name. For SQLite storage, BeforeSaving flattens both
 * collections into string blob columns and Initialize rebuilds them. So BeforeSaving must run
 * before a row is written and Initialize after it is read. Json deserialization instead restores
 * the properties directly, replaces nulls and then calls PrepareAttachments. PieceJointe is the
 * attachment record: a file name, an optional tag and a flag for newly created files.
 */
using BatMobile.CouchDB.Attachments;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Model {
    [Serializable]
    public abstract class MultiIllustratedDocumentBase : DocumentBase, IIllustrated, IPicturable, IMultiIllustratedDocument {
        /// <summary>
        /// SQLite column holding the serialized Photos list; BeforeSaving fills it, Initialize
        /// reads it back, and it is never written to Json.
        /// </summary>
        [JsonIgnore, Column("PhotosBlob")]
        public string PhotosBlob { get; set; }

        /// <summary>
        /// Excluded from the table but serialized to Json; the protected setter leaves only this
        /// class and subclasses able to swap the list.
        /// </summary>
        [JsonProperty]
        [Ignore]
        public virtual List<PieceJointe> Photos { get; protected set; }

        [JsonIgnore, Column("AttachmentsBlob")]
        public string AttachmentsBlob { get; set; }

        [Ignore]
        public JObject AttachmentsDto { get; set; }

        [Ignore]
        public JObject FilesDto { get; set; }

        [Ignore]
        public virtual IAttachments Attachments { get; set; }

        public MultiIllustratedDocumentBase() {
            this.Photos = new List<PieceJointe>();
            this.Attachments = new FileAttachments();
        }

        public MultiIllustratedDocumentBase(string id) : base(id) {
            this.Photos = new List<PieceJointe>();
            this.Attachments = new FileAttachments();
        }

        /// <summary>
        /// Runs after Json deserialization, where the payload may lack photos or attachments, so
        /// nulls are replaced before PrepareAttachments runs.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c) {
            this.Photos = this.Photos ?? new List<PieceJointe>();
            this.Attachments = this.Attachments ?? new FileAttachments();
            this.PrepareAttachments();
        }

        /// <summary>
        /// Positional insert used by ReplacePieceJointe. It relies on oldPJ being in Photos, since
        /// IndexOf gives -1 otherwise and List.Insert rejects a negative index.
        /// </summary>
        protected virtual void AddPieceJointe(PieceJointe pj, int idx) {
            Photos.Insert(idx, pj);
            Attachments.AddStub(pj.FileName);
        }

        /// <summary>
        /// Joins docId, the literal segment "attachment" and attachmentId with UrlBuilder.Combine;
        /// for example "doc1" and "a.jpg" are combined as three segments in that order.
        /// </summary>
        public static string GetAttachmentKeyFromId(string docId, string attachmentId) {
            return UrlBuilder.Combine(docId, "attachment", attachmentId);
        }
        #region IIllustrated implementation

        public virtual bool IsAttachmentsOnline() {
            return true;
        }


        /// <summary>
        /// Returns an empty list rather than null if Photos has been cleared to null.
        /// </summary>
        public virtual IEnumerable<PieceJointe> GetPieceJointes() {
            return (Photos ?? new List<PieceJointe>());
        }

        public virtual void AddPieceJointe(PieceJointe pj) {
            Photos.Add(pj);
            Attachments.AddStub(pj.FileName);
        }

        /// <summary>
        /// PieceJointe does not override Equals, so List.Remove drops the first entry that is this
        /// same instance; the stub is then looked up by its FileName.
        /// </summary>
        public virtual void RemovePieceJointe(PieceJointe pj) {
            Photos.Remove(pj);
            Attachments.RemoveOrMarkStub(pj.FileName);
        }

        /// <summary>
        /// Iterates a ToList snapshot because RemovePieceJointe modifies Photos, which would
        /// otherwise break the enumeration.
        /// </summary>
        public virtual void RemovePieceJointes() {
            foreach (var p in GetPieceJointes().ToList()) this.RemovePieceJointe(p);
        }

        /// <summary>
        /// The index is read before removal so the new picture returns to the same slot; for
        /// example, replacing the second of three photos puts newPJ at index 1.
        /// </summary>
        public virtual void ReplacePieceJointe(PieceJointe oldPJ, PieceJointe newPJ) {
            int idx = Photos.IndexOf(oldPJ);
            this.RemovePieceJointe(oldPJ);
            this.AddPieceJointe(newPJ, idx);
        }

        #endregion
        /// <summary>
        /// Builds a new service through GetDocumentService on every call and asks it for the key.
        /// </summary>
        public virtual string GetAttachmentKey(string attachmentId) {
            return (GetDocumentService() as IllustratedDocumentBaseService).GetAttachmentKey(attachmentId);
        }

        public virtual string GetAttachmentWebServiceRelativeURI(string attachmentId) {
            return (GetDocumentService() as IllustratedDocumentBaseService).GetRealAttachmentServiceUrl(attachmentId);
        }

        public override DocumentBaseService GetDocumentService() {
            return new IllustratedDocumentBaseService(this);
        }

        /// <summary>
        /// Base state is prepared first, then both collections are serialized into their blob
        /// columns so the stored row matches the in-memory lists.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer) {
            await base.BeforeSaving(serializer).NoSync();

            AttachmentsBlob = await serializer.SerializeAsync(this.Attachments).NoSync();
            PhotosBlob = await serializer.SerializeAsync(this.Photos).NoSync();
        }

        /// <summary>
        /// Reverses BeforeSaving after a row is loaded; a null result from either blob becomes an
        /// empty list or an empty registry.
        /// </summary>
        public override async Task Initialize(ISerializer serializer) {
            await base.Initialize(serializer).NoSync();

            var p = await serializer.DeserializeFromInternalObjectAsync<List<PieceJointe>>(PhotosBlob).NoSync();
            Photos = p ?? new List<PieceJointe>();

            var att = await serializer.DeserializeFromInternalObjectAsync<FileAttachments>(AttachmentsBlob).NoSync();
            this.Attachments = att ?? new FileAttachments();
        }
    }

    [Serializable]
    public class PieceJointe {
        /// <summary>
        /// Tag value that IsSTPhoto tests for.
        /// </summary>
        public static readonly string TagSubcontractor = "SUBCONTRACTOR";
        public static readonly string TagTemp = "$tmp$_";

        public enum Flag {
            DELETED,
            CREATED,
            UPDATED,
        }

        public string FileName { get; set; }

        public string Tag { get; set; }

        /// <summary>
        /// Excluded from Json, so a deserialized record starts with false; Create sets it true and
        /// Clone copies it.
        /// </summary>
        [JsonIgnore]
        public bool IsNewPJ { get; set; } = false;
        public PieceJointe() {

        }

        /// <summary>
        /// Create pj from photo (copy photo on disk)
        /// </summary>
        /// <param name="source">Stream data</param>
        /// <param name="fileName">filename to use</param>
        public static async Task<PieceJointe> Create(System.IO.Stream source, string fileName, string fileKey, string tag = null) {
            // The stream is cached under fileKey, while the returned record keeps only fileName,
            // the tag and the new flag.
            var path = await BatMobile.Services.ResourceBringerService.Instance.SaveDataToCacheAsync(fileKey, source);
            return new PieceJointe() { FileName = fileName, IsNewPJ = true, Tag = tag };
        }

        public bool IsUntagged() {
            return string.IsNullOrEmpty(this.Tag);
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison; a null Tag gives false.
        /// </summary>
        public bool IsSTPhoto() {
            return string.Equals(Tag, TagSubcontractor);
        }

        /// <summary>
        /// Tag can hold a role value; this checks it against the ClientFinal role.
        /// </summary>
        public bool IsClientFinalPhoto() {
            return SkeletonImpl.Users.ApplicationRoles.ClientFinal.Equals(Tag);
        }

        /// <summary>
        /// Copies all three fields, including IsNewPJ, which a Json round trip would drop.
        /// </summary>
        public PieceJointe Clone() {
            return new PieceJointe() { FileName = FileName, IsNewPJ = IsNewPJ, Tag = Tag };
        }
    }
}
