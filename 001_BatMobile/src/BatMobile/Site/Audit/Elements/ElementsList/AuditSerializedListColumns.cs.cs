/*
 * Persists the ordered list of column ids chosen for the audit elements list as one database row
 * and one JSON object. The columns live in a private list. BeforeSaving writes that list to
 * SavedColumnsBlob as JSON for SQLite, and Initialize reads the blob back into the list. The blob
 * is therefore current only after BeforeSaving, and the list only after Initialize. Id always
 * returns the constant ID, so every instance maps to the same primary key.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.ElementsList
{
    [Serializable, DatabaseTable(DatabaseTableType.Standard)]
    public class AuditSerializedListColumns : ISavable
    {
        public static readonly string ID = "AuditSerializedColumnsTemplate";

        [SQLite.Column("SavedColumnsBlob"), JsonIgnore]
        public string SavedColumnsBlob { get; set; }

        [JsonProperty(PropertyName = "SavedColumnTemplate"), Ignore]
        protected List<string> _savedColumns { get; set; }
        [JsonIgnore, Ignore]
        public IEnumerable<string> SavedColumns => _savedColumns;

        [PrimaryKey]
        public string Id { get => ID; set { } }

        public AuditSerializedListColumns() : base()
        {
            this._savedColumns = new List<string>();
        }

        public AuditSerializedListColumns(string id) : this() { }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            _savedColumns = _savedColumns ?? new List<string>();
        }

        public virtual async Task SaveForImport()
        {
            if (string.IsNullOrWhiteSpace(Id))
                return;

            await GenericSaver.SaveForImport(this).NoSync();
        }

        public async Task BeforeSaving(ISerializer serializer)
        {
            await Task.Run(() =>
            {
                this.SavedColumnsBlob = JsonConvert.SerializeObject(SavedColumns);
            }).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            await Task.Run(() =>
            {
                // JSON "null" deserializes to null and is replaced with an empty list, so
                // SavedColumns stays non-null.
                _savedColumns = JsonConvert.DeserializeObject<List<string>>(SavedColumnsBlob) ?? new List<string>();
            }).NoSync();
        }

        public async Task Save()
        {
            if (string.IsNullOrWhiteSpace(Id))
                return;

            await GenericSaver.Save(this).NoSync();
        }

        public void SetColumns(IEnumerable<string> list)
        {
            // Copies the input, so later changes to the caller's sequence do not reach the saved
            // columns.
            this._savedColumns = new List<string>(list);
        }
    }
}
