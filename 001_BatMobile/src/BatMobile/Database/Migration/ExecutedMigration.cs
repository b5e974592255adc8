/*
 * Persistable record holding a single string Id as its SQLite primary key, saved through
 * GenericSaver.
 */
using BatMobile.Skeleton.Save;
using BatMobile.SDK.Serialization;
using SQLite;
using System;
using System.Threading.Tasks;
using BatMobile.Utils;

namespace BatMobile.Database.Migration
{
    [Serializable, DatabaseTable(DatabaseTableType.Standard)]
    public class ExecutedMigration : ISavable
    {
        [PrimaryKey]
        public string Id { get; set; }

        public ExecutedMigration() { }

        public ExecutedMigration(string id) => Id = id;

        public virtual async Task Save()
        {
            // A null, empty or whitespace Id skips saving.
            if (string.IsNullOrWhiteSpace(Id)) return;

            await GenericSaver.Save(this).NoSync();
        }

        public virtual async Task SaveForImport()
        {
            if (string.IsNullOrWhiteSpace(Id)) return;

            await GenericSaver.SaveForImport(this, null).NoSync();
        }

        /// <summary>
        /// Both hooks do nothing and return an already completed task.
        /// </summary>
        public Task BeforeSaving(ISerializer serializer) => Task.FromResult(true);

        public Task Initialize(ISerializer serializer) => Task.FromResult(true);
    }
}
