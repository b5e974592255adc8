/*
 * A site-table row that holds the sync flags for one ancestor, keyed by a fixed prefix followed by
 * the ancestor id. Both save methods write it through `GenericSaver.SaveForImport`.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;
using BatMobile.Database;
using BatMobile.Services;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Synchronization;
using BatMobile.SDK;
using BatMobile.Synchronization;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using SQLite;

namespace BatMobile.Site.Flags
{
    [System.Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class LocalAncestorSynchronizationState: ISavable
    {
        /// <summary>
        /// The helper builds lookup keys from this prefix, so it must stay identical to the one
        /// used in `Id`.
        /// </summary>
        public const string Prefix = "LocalAncestorSynchronizationState";

        [Column("AncestorId")]
        public string AncestorId { get; set; }


        [Column("AncestorState")]
        public AncestorSynchronizationState AncestorState { get; set; }

        [PrimaryKey]
        public string Id
        {
            // The key is always derived, e.g. ancestor "abc" gives
            // "LocalAncestorSynchronizationStateabc". The empty setter drops any assigned value,
            // so the key stays tied to `AncestorId`.
            get => Prefix + AncestorId;
            set { }
        }

        public LocalAncestorSynchronizationState()
        {
        }

        public LocalAncestorSynchronizationState(string ancestorId,
            string id)
        {
            AncestorId = ancestorId;
        }

        /// <summary>
        /// There is nothing to prepare, so these return already-completed tasks.
        /// </summary>
        public Task BeforeSaving(ISerializer serializer) => Task.FromResult(true);

        public Task Initialize(ISerializer serializer) => Task.FromResult(true);

        public async Task Save()
        {
            await GenericSaver.SaveForImport(this).NoSync();
        }

        public async Task SaveForImport()
        {
            await GenericSaver.SaveForImport(this).NoSync();
        }
    }
}
