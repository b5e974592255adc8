/*
 * Keeps one reserve's comment list as a synced document. The list lives in Comments and is
 * persisted as the CommentsBlob column: BeforeSaving writes it and Initialize reads it back
 * through the given serializer. The Id is Prefix followed by the reserve id; GetReserveId strips
 * the prefix to build the web service path, and IdRoot serves as the ancestor id.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Model;
using BatMobile.Synchronization.Services;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.Comments
{
    [SiteTable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [Serializable]
    public class ReserveComments : DocumentBase, IAncestorChild
    {
        public static string Prefix = "Comments";

        public ReserveComments()
        {
            Comments = new List<Comment>();
        }

        public ReserveComments(string id, string idRoot, string idAbstractProject)
            : base(id)
        {
            IdRoot = idRoot;
            IdAbstractProject = idAbstractProject;
            Comments = new List<Comment>();
        }


        [Column("IdRoot")]
        [JsonProperty("IdRoot")]
        public string IdRoot { get; set;}

        [Column("IdAbstractProject")]
        [JsonProperty("IdAbstractProject")]
        public string IdAbstractProject { get; set; }

        [Column("CommentsBlob")]
        [JsonIgnore]
        public string CommentsBlob { get; set; }

        [Ignore]
        public List<Comment> Comments { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // Restores an empty list if deserialization left Comments null, so callers can iterate
            // without a null check.
            Comments = Comments ?? new List<Comment>();
        }

        /// <summary>
        /// For example, Id "Comments123" yields "123". Substring throws if Id is shorter than
        /// Prefix.
        /// </summary>
        private string GetReserveId()
            => this.Id.Substring(Prefix.Length);

        /// <summary>
        /// Only the comments are copied; Id, IdRoot and IdAbstractProject stay unset on the clone.
        /// </summary>
        public ReserveComments Clone()
        {
            var clone = new ReserveComments();
            Comments.ForEach(comment => clone.Comments.Add(new Comment(comment.Text, comment.Username, comment.Date)));
            return clone;
        }

        /// <summary>
        /// Compares JSON text, so comment order and every field, including Date, must match. other
        /// must not be null.
        /// </summary>
        public bool CheckEquality(ReserveComments other)
        {
            var comments1 = JsonConvert.SerializeObject(Comments) ?? string.Empty;
            var comments2 = JsonConvert.SerializeObject(other.Comments) ?? string.Empty;
            return comments1.Equals(comments2);
        }

        public override string GetWebServiceRelativeURI()
            => UrlBuilder.Combine("/nonconformites/", GetReserveId(), "/comments");

        public override DocumentBaseService GetDocumentService()
            => new ReserveCommentsService(this);

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);
            // The base step runs first, then the blob is refreshed so the stored column matches
            // the current list.
            this.CommentsBlob = await serializer.SerializeAsync(Comments);
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);
            var deserialized = await serializer.DeserializeFromInternalObjectAsync<List<Comment>>(this.CommentsBlob);
            // A null result from the serializer is replaced with an empty list.
            this.Comments = deserialized ?? new List<Comment>();
        }

        public string GetAncestorId()
            => IdRoot;
    }
}
