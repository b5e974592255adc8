/*
 * Persists the user's chosen list columns as a single record with a fixed key. Column ids are held
 * in a list that is serialized to JSON into SavedColumnsBlob in BeforeSaving. Initialize parses
 * the blob back into the list, so the stored column and the list only stay in step through these
 * two hooks. SetColumns replaces the list and clears IsDefault.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.Reserve.ReservesList
{
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
    public class SerializedListColumns : ISavable
    {
        #region Ctor

        public SerializedListColumns()
        {
            _savedColumns = new List<string>();
            IsDefault = true;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // A JSON payload without SavedColumnTemplate leaves the list null, so it is reset to
            // empty after deserialization.
            _savedColumns = _savedColumns ?? new List<string>();
        }

        /// <summary>
        /// The id argument is ignored; Id always returns ID.
        /// </summary>
        public SerializedListColumns(string id) : this() { }
        
        #endregion
        #region Properties & fields

        [JsonIgnore]
        [Column("SavedColumnsBlob")]
        public string SavedColumnsBlob
        {
            get;
            set;
        }

        [JsonProperty("SavedColumnTemplate")]
        [Ignore]
        protected List<string> _savedColumns { get; set; }
        
        public static readonly string ID = "SerializedColumnsTemplate";

        [Column("IsDefault"), DefaultValue(true)] public bool IsDefault { get; set; }

        [JsonIgnore]
        [Ignore]
        public IEnumerable<string> SavedColumns => _savedColumns;
        
        [PrimaryKey]
        public string Id
        {
            get => ID;
            // The setter discards any value, so every instance shares the primary key ID.
            set { }
        }

        #endregion
        #region Behavior

        public virtual async Task SaveForImport()
        {
            // Id always returns the non-empty ID, so this check always passes.
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.SaveForImport(this, null).NoSync();
            }
        }

        public async Task BeforeSaving(ISerializer serializer)
        {
            await Task.Run(() =>
            {
                SavedColumnsBlob = JsonConvert.SerializeObject(SavedColumns);
            }).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            await Task.Run(() =>
            {
                // A null result from deserialization falls back to an empty list.
                _savedColumns = JsonConvert.DeserializeObject<List<string>>(SavedColumnsBlob) ?? new List<string>();
            }).NoSync();
        }

        public async Task Save()
        {
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.Save(this).NoSync();
            }
        }

        public void SetColumns(IEnumerable<string> list)
        {
            IsDefault = false;
            // ToList takes a snapshot, so later changes to the caller's sequence are not seen
            // here.
            _savedColumns = list.ToList();
        }
        
        #endregion
    }
}
