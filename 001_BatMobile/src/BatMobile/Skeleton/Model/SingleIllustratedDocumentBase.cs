/*
 * Base for documents that carry a single picture in Photo alongside an attachment registry.
 * Setting a new picture first removes or marks every existing stub, so the registry describes only
 * the current file. Removing the picture resets Photo to an empty PieceJointe instead of null.
 * BeforeSaving flattens Photo and Attachments into blob columns for SQLite and Initialize rebuilds
 * them, while Json deserialization restores them directly and then calls PrepareAttachments.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using BatMobile.Skeleton.Synchronization;
using BatMobile.CouchDB.Attachments;
using Newtonsoft.Json.Linq;
using BatMobile.SDK.Serialization;
using BatMobile.Synchronization.Services;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Model;
using BatMobile.Synchronization;
using SQLite;

namespace BatMobile.Skeleton.Model {
    public abstract class SingleIllustratedDocumentBase : DocumentBase, IIllustrated, IPicturable, ISingleIllustratedDocument {
        /// <summary>
        /// SQLite column for the serialized Photo; Json carries Photo itself instead.
        /// </summary>
        [JsonIgnore, Column("PhotoBlob")]
        public string PhotoBlob { get; set; }

        [JsonProperty]
        [Ignore]
        public virtual PieceJointe Photo { get; protected set; }

        [JsonIgnore, Column("AttachmentsBlob")]
        public string AttachmentsBlob { get; set; }

        [Ignore]
        public JObject AttachmentsDto { get; set; }

        [Ignore]
        public JObject FilesDto { get; set; }

        [Ignore]
        public virtual IAttachments Attachments { get; set; }

        /// <summary>
        /// Photo starts as an empty PieceJointe rather than null, so Photo.FileName can be read
        /// without a null check.
        /// </summary>
        public SingleIllustratedDocumentBase() {
            this.Photo = new PieceJointe();
            this.Attachments = new FileAttachments();
        }

        public SingleIllustratedDocumentBase(string id) : base(id) {
            this.Photo = new PieceJointe();
            this.Attachments = new FileAttachments();
            
        }

        /// <summary>
        /// Json payloads may lack these values; nulls are replaced before PrepareAttachments runs.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c) {
            this.Photo = this.Photo ?? new PieceJointe();
            this.Attachments = this.Attachments ?? new FileAttachments();
            this.PrepareAttachments();
        }

        public static string GetAttachmentKeyFromId(string docId, string attachmentId) {
            return UrlBuilder.Combine(docId, "attachment", attachmentId);
        }


        public override async Task BeforeSaving(ISerializer serializer) {
            await base.BeforeSaving(serializer);
            AttachmentsBlob = await serializer.SerializeAsync(this.Attachments);
            PhotoBlob = await serializer.SerializeAsync(Photo);
        }

        /// <summary>
        /// A null result from either blob becomes an empty PieceJointe or an empty registry.
        /// </summary>
        public override async Task Initialize(ISerializer serializer) {
            await base.Initialize(serializer);

            var p = await serializer.DeserializeFromInternalObjectAsync<PieceJointe>(PhotoBlob);
            Photo = p ?? new PieceJointe();

            var att = await serializer.DeserializeFromInternalObjectAsync<FileAttachments>(AttachmentsBlob);
            this.Attachments = att ?? new FileAttachments();
        }

        #region IIllustrated implementation
        public virtual bool IsAttachmentsOnline() {
            return true;
        }

        /// <summary>
        /// Always a one-item list; when Photo is an empty record, that item has a null FileName.
        /// </summary>
        public virtual IEnumerable<PieceJointe> GetPieceJointes() {
            return new List<PieceJointe>() { (Photo ?? new PieceJointe()) };
        }

        /// <summary>
        /// Every existing stub is removed or marked before the new one is added. For example, with
        /// stubs for a.jpg and b.jpg, adding c.jpg leaves c.jpg as the only stub added after the
        /// clear.
        /// </summary>
        public virtual void AddPieceJointe(PieceJointe pj) {
            Photo = pj;
            foreach (var a in this.Attachments.GetAll())
                this.Attachments.RemoveOrMarkStub(a.Key);

            Attachments.AddStub(pj.FileName);
        }

        /// <summary>
        /// A pj other than the current Photo has its own stub dropped too. In every case the
        /// current Photo's stub is dropped and Photo is reset, so passing any record clears the
        /// picture.
        /// </summary>
        public virtual void RemovePieceJointe(PieceJointe pj) {
            if (pj != null && pj != this.Photo)
                Attachments.RemoveOrMarkStub(pj.FileName);

            Attachments.RemoveOrMarkStub(Photo.FileName);
            Photo = new PieceJointe();
        }

        public virtual void RemovePieceJointes() {
            RemovePieceJointe(Photo);
        }

        /// <summary>
        /// There is no position to keep here: removal clears the picture and AddPieceJointe
        /// installs newPJ.
        /// </summary>
        public virtual void ReplacePieceJointe(PieceJointe oldPJ, PieceJointe newPJ) {
            RemovePieceJointe(oldPJ);
            AddPieceJointe(newPJ);
        }
        #endregion

        /// <summary>
        /// Both key helpers below build a new service from this document on each call.
        /// </summary>
        public override DocumentBaseService GetDocumentService() {
            return new IllustratedDocumentBaseService(this);
        }

        public virtual string GetAttachmentKey(string attachmentId) {
            return (GetDocumentService() as IllustratedDocumentBaseService).GetAttachmentKey(attachmentId);
        }

        public virtual string GetAttachmentWebServiceRelativeURI(string attachmentId) {
            return (GetDocumentService() as IllustratedDocumentBaseService).GetRealAttachmentServiceUrl(attachmentId);
        }
    }
}
