/*
 * Tracks the current user's favorite site ids as a base list plus pending additions and removals.
 * AddFavorite and RemoveFavorite only edit the pending lists, and ActualFavorites merges all three
 * on each read. For the local table, BeforeSaving writes the three lists into string blob columns
 * and Initialize reads them back. JSON carries only the base list, and OnDeserialized resets the
 * pending lists afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Database;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using Humanizer;
using SQLite;
using System.Collections.Generic;
using BatMobile.SDK.Serialization;
using System.Runtime.Serialization;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Models
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class FavoriteChantiers : DocumentBase
    {
        /// <summary>
        /// The record id is this prefix followed by the current user's username, so each user gets
        /// one record.
        /// </summary>
        public static string Prefix = "FavoriteChantiers_";

        [JsonIgnore]
        [Column(nameof(ChantiersIdsBlob))]
        string ChantiersIdsBlob { get; set; }

        [JsonProperty("Chantiers")]
        [Ignore]
        protected List<string> _chantiersIds { get; set; }

        [JsonIgnore]
        [Ignore]
        public List<string> ChantiersIds
        {
            get
            {
                return _chantiersIds;
            }
        }

        [Ignore]
        public List<string> ChantiersIdsToRemove { get; private set; }

        [Ignore]
        public List<string> ChantiersIdsToAdd { get; private set; }

        [JsonIgnore]
        [Column(nameof(ChantiersIdsToAddBlob))]
        string ChantiersIdsToAddBlob { get; set; }

        [JsonIgnore]
        [Column(nameof(ChantiersIdsToRemoveBlob))]
        string ChantiersIdsToRemoveBlob { get; set; }

        [JsonIgnore]
        [Ignore]
        public List<string> ActualFavorites => ChantiersIds.Union(ChantiersIdsToAdd).Where(chantier => !ChantiersIdsToRemove.Contains(chantier)).ToList();

        /// <summary>
        /// With this constructor the lists stay null until Initialize or OnDeserialized fills them,
        /// and ActualFavorites would fail before that.
        /// </summary>
        public FavoriteChantiers() { }

        public FavoriteChantiers(string id) : base(id)
        {
            _chantiersIds = new List<string>();
            ChantiersIdsToAdd = new List<string>();
            ChantiersIdsToRemove = new List<string>();
        }

        public static async Task<FavoriteChantiers> GetCurrentUserFavoriteChantiersAsync()
        {
            return await LazySerialization.GetOrCreateAsync<FavoriteChantiers>(Prefix + Session.CurrentUser.Username);
        }

        /// <summary>
        /// If the id is already in the base list, nothing is queued and only a pending removal is
        /// cancelled.
        /// </summary>
        public void AddFavorite(string siteId)
        {
            if (!ChantiersIds.Contains(siteId))
            {
                ChantiersIdsToAdd.Add(siteId);
            }
            ChantiersIdsToRemove.Remove(siteId);
        }

        /// <summary>
        /// If the id is not in the base list, there is nothing to remove, and only a pending
        /// addition is cancelled.
        /// </summary>
        public void RemoveFavorite(string siteId)
        {
            if (ChantiersIds.Contains(siteId))
            {
                ChantiersIdsToRemove.Add(siteId);
            }
            ChantiersIdsToAdd.Remove(siteId);
        }

        public string Infos()
        {
            return string.Empty;
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            // All three lists are written after the base step, so the blob columns hold the state
            // at save time.
            ChantiersIdsBlob = await serializer.SerializeAsync(_chantiersIds,null);
            ChantiersIdsToAddBlob = await serializer.SerializeAsync(ChantiersIdsToAdd, null);
            ChantiersIdsToRemoveBlob = await serializer.SerializeAsync(ChantiersIdsToRemove, null);
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);
            // A missing or empty blob deserializing to null becomes an empty list, so the lists
            // are never null after loading.
            _chantiersIds = await serializer.DeserializeFromInternalObjectAsync<List<string>>(ChantiersIdsBlob,null) ?? new List<string>();
            ChantiersIdsToAdd = await serializer.DeserializeFromInternalObjectAsync<List<string>>(ChantiersIdsToAddBlob, null) ?? new List<string>();
            ChantiersIdsToRemove = await serializer.DeserializeFromInternalObjectAsync<List<string>>(ChantiersIdsToRemoveBlob, null) ?? new List<string>();
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            // JSON fills only the Chantiers list, so the pending edits always start empty, and an
            // absent Chantiers becomes an empty list.
            _chantiersIds = _chantiersIds ?? new List<string>();
            ChantiersIdsToAdd = new List<string>();
            ChantiersIdsToRemove = new List<string>();
        }

        public override string GetSerialTypeName()
        {
            return nameof(FavoriteChantiers);
        }
        public override string GetWebServiceRelativeURI()
        {
            // Builds a relative path by joining the site services root with the favorites service
            // segment.
            return SDK.Utils.UrlBuilder.Combine(WSConsts.SITE_SERVICES, BatMobile.Synchronization.Services.FavoriteChantiersService.FAVORITES);
        }
    }
}
