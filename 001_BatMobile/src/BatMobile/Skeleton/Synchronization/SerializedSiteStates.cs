/*
 * Persists, as a single database row, each site's synchronization state and the last version
 * synchronized for it. Both maps are kept in memory and turned into JSON text columns just before
 * saving. They are read back from that text on load. GetInstanceAsync is the shared entry point.
 * Under a process-wide lock, it loads the row, or creates it the first time by marking every
 * existing site as synchronized and saving.
 */
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Nito.AsyncEx;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Synchronization
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SerializedSiteStates : ISavable
    {
        /// <summary>
        /// Live maps, keyed by site id. Only BeforeSaving and Initialize move their content to and
        /// from the blob columns.
        /// </summary>
        protected ConcurrentDictionary<string, SynchronizationState> _sitesStates;
        protected ConcurrentDictionary<string, string> _sitesSynchroVersions;

        [JsonIgnore]
        [Column("SitesStatesBlob")]
        public string SitesStatesBlob { get; set; }

        [JsonIgnore]
        [Column("SitesSynchroVersionsBlob"), DefaultValue("{}")]
        public string SitesSynchroVersionsBlob { get; set; }

        /// <summary>
        /// Always returns the fixed ID and ignores assignment, so every save and load targets the
        /// same row.
        /// </summary>
        [PrimaryKey]
        public string Id { get => ID; set { } }

        /// <summary>
        /// Static, so concurrent callers can't both see a missing row and each create and seed one.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();
        public static readonly string ID = "SerializedSiteStates";

        public SerializedSiteStates()
        {
            _sitesStates = new ConcurrentDictionary<string, SynchronizationState>();
            _sitesSynchroVersions = new ConcurrentDictionary<string, string>();
        }

        public SerializedSiteStates(string id) : this() { }

        private async Task InitializeFromExistingAsync()
        {
            foreach (var site in await SitesAccessor.GetSitesAsync().NoSync())
            {
                SetState(site.Id, SynchronizationState.Synchronized);
            }
        }

        public static async Task<SerializedSiteStates> GetInstanceAsync()
        {
            using (await _mutex.LockAsync())
            {
                SerializedSiteStates instance = await LazySerialization.GetAsync<SerializedSiteStates>(ID, null).NoSync();
                // With no saved row, every site already in local storage is assumed synchronized,
                // and the result is saved at once, so this seeding runs only once.
                if (instance == null)
                {
                    instance = await LazySerialization.GetOrCreateAsync<SerializedSiteStates>(ID).NoSync();
                    await instance.InitializeFromExistingAsync().NoSync();
                    await instance.Save().NoSync();
                }

                return instance;
            }
        }

        public virtual async Task SaveForImport()
        {
            // Id is always the fixed ID, so this check never skips the save.
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.SaveForImport(this, null).NoSync();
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
                // Runs before each save, copying the current maps into the columns that are
                // actually stored.
                SitesStatesBlob = JsonConvert.SerializeObject(_sitesStates);
                SitesSynchroVersionsBlob = JsonConvert.SerializeObject(_sitesSynchroVersions);
            }).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            await Task.Run(() =>
            {
                // A blob holding JSON null gives an empty map instead of null, so later lookups
                // don't need null checks.
                _sitesStates = JsonConvert.DeserializeObject<ConcurrentDictionary<string, SynchronizationState>>(SitesStatesBlob) ?? new ConcurrentDictionary<string, SynchronizationState>();
                _sitesSynchroVersions = JsonConvert.DeserializeObject<ConcurrentDictionary<string, string>>(SitesSynchroVersionsBlob) ?? new ConcurrentDictionary<string, string>();
            }).NoSync();
        }

        public SynchronizationState GetState(string id)
        {
            if (_sitesStates.TryGetValue(id, out SynchronizationState state))
            {
                return state;
            }

            // Unknown sites count as not synchronized, so a removed entry reads the same as one
            // never set.
            return SynchronizationState.NotSynchronized;
        }

        /// <summary>
        /// Get last synchronized version of a site
        /// </summary>
        public string GetLastSynchroVersion(string id)
        {
            if (_sitesSynchroVersions.TryGetValue(id, out string version))
            {
                return version;
            }

            // Null means no version was recorded for this site.
            return null;
        }

        /// <summary>
        /// Get highest synchronized version across all the sites
        /// </summary>
        public string GetMaxSiteSynchroVersion()
        {
            // Versions are compared as strings with the default comparer. An empty map gives null.
            return _sitesSynchroVersions.Select(site => site.Value).Max();
        }

        public void SetState(string id, SynchronizationState state)
        {
            // Overwrites any previous state for the site.
            _sitesStates.AddOrUpdate(id, state, (_, __) => state);
        }

        /// <summary>
        /// Set last synchronized version of a site
        /// </summary>
        public void SetLastSynchroVersion(string id, string version)
        {
            _sitesSynchroVersions.AddOrUpdate(id, version, (_, __) => version);
        }

        public void ResetState(string id)
        {
            // Removing the entry makes GetState report NotSynchronized again. The recorded version
            // is kept.
            _sitesStates.TryRemove(id, out var _);
        }

        public bool IsLastSynchroDictEmpty()
        {
            return _sitesSynchroVersions.IsEmpty;
        }

        public bool HasSynchronizedSites()
        {
            return _sitesStates.Any(kv => kv.Value == SynchronizationState.Synchronized);
        }
    }
}
