/*
 * Persists the list of synchronized site names as one table row with a fixed Id. The list is
 * ignored by the table mapping and reaches storage only as JSON text: BeforeSaving serializes it
 * into SynchronizedSitesBlob and Initialize restores it from there. Unlike the sequence record,
 * Save goes through GenericSaver.Save while SaveForImport uses GenericSaver.SaveForImport.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Skeleton.Synchronization {
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SerializedSynchroSites : ISavable
    {
        /// <summary>
        /// Only this text column is stored; it mirrors SynchronizedSites as of the last
        /// BeforeSaving.
        /// </summary>
        [JsonIgnore]
        [Column("SynchronizedSitesBlob")]
        public string SynchronizedSitesBlob { get; set; }
        
        [Ignore]
        public List<string> SynchronizedSites { get; set; }
        
        [PrimaryKey]
        public string Id
        {
            // Always the fixed ID; assigned values are dropped so every instance maps to the same
            // row.
            get => ID;
            set 
            { 
            }
        }

        public static readonly string ID = "SerializedSynchroSites";

        public SerializedSynchroSites()
        {
            SynchronizedSites = new List<string>();
        }

        public SerializedSynchroSites(string id)
            : this()
        {
        }

        #region ISavable Methods

        public virtual async Task SaveForImport()
        {
            // Id is constant and non-blank, so this check always passes.
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.SaveForImport(this).NoSync();
            }
        }

        public async Task Save()
        {
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.Save(this).NoSync();
            }
        }

        public async Task BeforeSaving(ISerializer serializer)
        {
            await Task.Run(() =>
            {
                SynchronizedSitesBlob = JsonConvert.SerializeObject(SynchronizedSites);
            }).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            await Task.Run(() =>
            {
                // A JSON null blob yields an empty list, keeping SynchronizedSites non-null after
                // loading.
                SynchronizedSites = JsonConvert.DeserializeObject<List<string>>(SynchronizedSitesBlob) ?? new List<string>();
            }).NoSync();
        }

        #endregion
    }
}
