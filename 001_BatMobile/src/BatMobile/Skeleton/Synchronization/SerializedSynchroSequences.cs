/*
 * Persists one map from synchronization keys to sequence numbers as a single table row with a
 * fixed Id. Each key is prefixed with the current default API host and web service name, so the
 * same key kept for different servers gives separate entries. The dictionary itself is not a
 * column: BeforeSaving writes it into SequencesBlob as JSON and Initialize rebuilds it from that
 * text. The Add and Remove methods change memory only, so Save or ResetSynchroSequencesAsync must
 * follow for a change to persist.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using Nito.AsyncEx;
using SQLite;

namespace BatMobile.Skeleton.Synchronization
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SerializedSynchroSequences : ISavable
    {
        /// <summary>
        /// Serializes GetInstanceAsync so that concurrent callers load or create the record one at
        /// a time; the sequence mutators do not take this lock.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();

        public static readonly string ID = "SerializedSynchroSequences";

        /// <summary>
        /// Keys are stored in the host/service/key form produced by FormatKey, never as passed by
        /// callers.
        /// </summary>
        protected ConcurrentDictionary<string, int> _sequences;

        [JsonIgnore]
        [Column("SequencesBlob")]
        public string SequencesBlob { get; set; }

        [PrimaryKey]
        public virtual string Id
        {
            // Id always yields ID and the setter discards its value, so a loaded row cannot change
            // the record's key.
            get => ID;
            set
            {
            }
        }

        public SerializedSynchroSequences()
        {
            _sequences = new ConcurrentDictionary<string, int>();
        }

        public SerializedSynchroSequences(string id)
            : this()
        {
        }

        private string FormatKey(string key)
        {
            // Settings are read on every call, so changing the host setting makes lookups use a
            // different set of stored keys.
            var serverSettings = new ServerSettings();
            var host = serverSettings.DefaultHostApi;
            var service = serverSettings.DefaultWebServiceName;

            // With DefaultHostApi H and key orders, this gives H/webservices/orders.
            return $"{host}/{service}/{key}";
        }

        public static async Task<SerializedSynchroSequences> GetInstanceAsync()
        {
            using (await _mutex.LockAsync())
            {
                return await LazySerialization.GetOrCreateAsync<SerializedSynchroSequences>(ID).NoSync();
            }
        }

        public async Task ResetSynchroSequencesAsync()
        {
            // Clearing before saving writes an empty JSON object to the stored row.
            _sequences.Clear();
            await SaveForImport().NoSync();
        }

        #region ISavable Methods

        public virtual async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.SaveForImport(this).NoSync();
            }
        }

        public async Task Save()
        {
            await SaveForImport().NoSync();
        }

        public async Task BeforeSaving(ISerializer serializer)
        {
            await Task.Run(() =>
            {
                SequencesBlob = JsonConvert.SerializeObject(_sequences);
            }).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            await Task.Run(() =>
            {
                // A blob holding the JSON literal null falls back to an empty dictionary instead
                // of leaving the field null.
                _sequences = JsonConvert.DeserializeObject<ConcurrentDictionary<string, int>>(SequencesBlob) ?? new ConcurrentDictionary<string, int>();
            }).NoSync();
        }

        #endregion

        public int GetSequence(string key)
        {
            // An unknown key reads as 0, the same as a stored sequence of 0.
            return _sequences.TryGetValue(FormatKey(key), out int seq) ? seq : 0;
        }

        public void AddSequencePlusOne(string key, int seq)
        {
            // Stores the sequence after the given one, so passing 41 records 42.
            AddSequence(key, seq + 1);
        }

        public void AddSequence(string key, int seq)
        {
            // An existing value is overwritten, not combined with the new one.
            _sequences.AddOrUpdate(FormatKey(key), seq, (_, __) => seq);
        }

        public void RemoveSequence(string key)
        {
            // Removing a key that is absent does nothing.
            _sequences.TryRemove(FormatKey(key), out int seq);
        }
        
    }
}
