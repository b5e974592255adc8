/*
 * Persists, per record Id, the last grille opened and, for each grille, the last piece and
 * sous-piece chosen. The per-grille entries live in a list that SQLite ignores and JSON serializes
 * directly. Before a database save, BeforeSaving flattens that list into the blob column, and
 * after loading, Initialize rebuilds it from the blob. Save and SaveForImport hand the object to
 * GenericSaver only when it has an Id. Delete also evicts the Id from the serialization cache.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.GrillesCotation.Navigation
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class NavigationBackup : ISavable
    {
        [JsonIgnore]
        [Column("GrillesNavigationBackupBlob")]
        public string GrillesNavigationBackupBlob { get; set; }

        [JsonProperty("GrillesNavigationBackup")]
        [Ignore]
        protected List<GrilleNavigationBackup> _grillesNavigationBackup { get; set; }

        [JsonProperty("IdRoot")]
        [Column("IdRoot")]
        public string IdRoot { get; set; }

        [JsonProperty("IdBien")]
        [Column("IdBien")]
        public string IdBien { get; set; }

        [JsonProperty("LastGrilleId")]
        [Column("LastGrilleId")]
        public string LastGrilleId { get; set; }

        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Leaves the per-grille list null, so Initialize must run before any piece or sous-piece
        /// getter or setter is used.
        /// </summary>
        public NavigationBackup()
        {
        }

        [JsonConstructor]
        public NavigationBackup(string id, string idRoot, string idBien)
        {
            _grillesNavigationBackup = new List<GrilleNavigationBackup>();

            Id = id;
            IdRoot = idRoot;
            IdBien = idBien;
        }

        /// <summary>
        /// Matches by ordinal string equality on grille id and appends an empty entry when none
        /// matches. Even the getters below therefore grow the list for an unseen id and then return
        /// null fields.
        /// </summary>
        protected GrilleNavigationBackup GetGrilleNavigationBackup(string grilleId)
        {
            var ret = _grillesNavigationBackup.FirstOrDefault(backup => string.Equals(backup.GrilleId, grilleId));

            if (ret == null)
            {
                ret = new GrilleNavigationBackup(grilleId);
                _grillesNavigationBackup.Add(ret);
            }

            return ret;
        }

        public void SetLastGrille(string grilleId)
        {
            LastGrilleId = grilleId;
        }

        public string GetLastGrilleId()
        {
            return LastGrilleId;
        }

        public void SetLastPiece(string grilleId, string pieceId)
        {
            GrilleNavigationBackup backup = GetGrilleNavigationBackup(grilleId);
            backup.LastPieceId = pieceId;
        }

        public string GetLastPiece(string grilleId)
        {
            return GetGrilleNavigationBackup(grilleId).LastPieceId;
        }

        public void SetLastSousPiece(string grilleId, string sousPieceId)
        {
            GrilleNavigationBackup backup = GetGrilleNavigationBackup(grilleId);
            backup.LastSousPieceId = sousPieceId;
        }

        public string GetLastSousPiece(string grilleId)
        {
            return GetGrilleNavigationBackup(grilleId).LastSousPieceId;
        }

        public virtual async Task Save()
        {
            // A null or whitespace Id skips the save without error, since Id is the primary key.
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.Save(this).NoSync();
        }

        public virtual async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.SaveForImport(this).NoSync();
        }

        public async Task Delete()
        {
            await GenericSaver.Delete(this).NoSync();

            // The cached object keyed by this Id is evicted only after the database delete has
            // completed.
            SerializationCache.Instance.RemoveObject(Id);
        }

        public async Task BeforeSaving(ISerializer serializer)
        {
            GrillesNavigationBackupBlob = await serializer.SerializeAsync(_grillesNavigationBackup).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            // A null deserialization result is replaced by an empty list, so lookups never see a
            // null list after this step.
            var backup = await serializer.DeserializeFromInternalObjectAsync<List<GrilleNavigationBackup>>(GrillesNavigationBackupBlob).NoSync();
            _grillesNavigationBackup = backup ?? new List<GrilleNavigationBackup>();
        }
    }
}
