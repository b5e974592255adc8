/*
 * Keeps a user's favorite site ids locally as a document, split into the ids known from the server
 * and two pending lists of additions and removals still to be sent. ActualFavorites merges them
 * into what the user sees: the known ids plus the additions, minus the removals. In SQLite the
 * lists are kept as serialized string columns, written in BeforeSaving and read back in
 * Initialize, while JSON carries only the known ids under "Chantiers" and resets the pending lists
 * after deserializing. Each user's document id is Prefix plus the user key.
 */
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Sites.Favorite
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class FavoriteChantiers : DocumentBase
    {
        public static string Prefix = "FavoriteChantiers_";

        #region Propriétés serializées

        /// <summary>
        /// Id des sites favoris associés à cet utilisateur (du cache local et de la DB distante)
        /// </summary>
        [JsonProperty("Chantiers")]
        [Ignore]
        protected List<string> _chantiersIds { get; set; }

        [JsonIgnore]
        [Ignore]
        public List<string> ChantiersIds { get => _chantiersIds; }

        /// <summary>
        /// Id des sites déclarés non favoris, il faudra les envoyer en DB 
        /// </summary>
        [Ignore]
        public List<string> ChantiersIdsToRemove { get; private set; }

        /// <summary>
        /// Id des sites déclarés favoris, il faudra les envoyer en DB 
        /// </summary>
        [Ignore]
        public List<string> ChantiersIdsToAdd { get; private set; }

        /// <summary>
        /// Id des sites déclarés favoris ou favoris en DB 
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public List<string> ActualFavorites => ChantiersIds.Union(ChantiersIdsToAdd).Where(chantier => !ChantiersIdsToRemove.Contains(chantier)).ToList();

        #endregion

        #region Serialization

        [JsonIgnore]
        [Column("ChantiersIdsBlob")]
        public string ChantiersIdsBlob { get; set; }

        [JsonIgnore]
        [Column("ChantiersIdsToRemoveBlob")]
        public string ChantiersIdsToRemoveBlob { get; set; }

        [JsonIgnore]
        [Column("ChantiersIdsToAddBlob")]
        public string ChantiersIdsToAddBlob { get; set; }

        #endregion

        #region Accesseurs rapides
        public static async Task<FavoriteChantiers> GetCurrentUserFavoriteChantiersAsync() => await LazySerialization.GetOrCreateAsync<FavoriteChantiers>(Prefix + Skeleton.ApplicationServices.Session.CurrentUser.UserKey);

        #endregion

        /// <summary>
        /// Leaves the lists null until Initialize or OnDeserialized assigns them.
        /// </summary>
        public FavoriteChantiers() { }

        public FavoriteChantiers(string id) : base(id)
        {
            _chantiersIds = new List<string>();
            ChantiersIdsToAdd = new List<string>();
            ChantiersIdsToRemove = new List<string>();
        }

        /// <summary>
        /// A site already known as a favorite is not queued again; in either case a pending removal
        /// of it is cancelled. Example: with known {A,B}, adding C and removing B gives ToAdd {C},
        /// ToRemove {B} and ActualFavorites {A,C}.
        /// </summary>
        public void AddFavorite(string siteId)
        {
            if (!ChantiersIds.Contains(siteId)) { ChantiersIdsToAdd.Add(siteId); }
            ChantiersIdsToRemove.Remove(siteId);
        }

        /// <summary>
        /// Mirrors AddFavorite: only a known favorite is queued for removal, and any pending
        /// addition is dropped. Removing and then re-adding a known A leaves both pending lists as
        /// they were.
        /// </summary>
        public void RemoveFavorite(string siteId)
        {
            if (ChantiersIds.Contains(siteId)) { ChantiersIdsToRemove.Add(siteId); }
            ChantiersIdsToAdd.Remove(siteId);
        }

        #region Serialization
        public override async Task BeforeSaving(SDK.Serialization.ISerializer serializer)
        {
            await base.BeforeSaving(serializer);
            // The base work runs first, then the three lists are serialized into the blob columns
            // that SQLite stores.
            ChantiersIdsBlob = await serializer.SerializeAsync(_chantiersIds);
            ChantiersIdsToAddBlob = await serializer.SerializeAsync(ChantiersIdsToAdd);
            ChantiersIdsToRemoveBlob = await serializer.SerializeAsync(ChantiersIdsToRemove);
        }

        public override async Task Initialize(SDK.Serialization.ISerializer serializer)
        {
            await base.Initialize(serializer);
            // When a blob yields null, an empty list is used, so none of the three lists is null
            // after loading.
            var loadedChantiersIds = await serializer.DeserializeFromInternalObjectAsync<List<string>>(ChantiersIdsBlob);
            _chantiersIds = loadedChantiersIds ?? new List<string>();

            var loadedChantiersIdsToAdd = await serializer.DeserializeFromInternalObjectAsync<List<string>>(ChantiersIdsToAddBlob);
            ChantiersIdsToAdd = loadedChantiersIdsToAdd ?? new List<string>();

            var loadedChantiersIdsToRemove = await serializer.DeserializeFromInternalObjectAsync<List<string>>(ChantiersIdsToRemoveBlob);
            ChantiersIdsToRemove = loadedChantiersIdsToRemove ?? new List<string>();
        }

        [System.Runtime.Serialization.OnDeserializedAttribute]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext c)
        {
            // JSON carries no pending changes, so both pending lists start empty whatever they
            // held before, and a missing id list becomes empty.
            _chantiersIds = _chantiersIds ?? new List<string>();
            ChantiersIdsToAdd = new List<string>();
            ChantiersIdsToRemove = new List<string>();
        }

        #endregion

        public override string GetWebServiceRelativeURI() => string.Empty;
        public override string GetSerialTypeName() => "FavoriteChantiers";
    }
}
