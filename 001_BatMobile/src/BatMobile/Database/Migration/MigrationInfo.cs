/*
 * Stores the progress of the data backup migration as a single row: both constructors set Id to
 * MigrationInfoId, so every instance shares one primary key and a save replaces that row. The
 * Standard DatabaseTable attribute lets DatabaseManager create its table when the database starts.
 * Save and SaveForImport pass the object to GenericSaver only when Id is not blank, and
 * BeforeSaving and Initialize return completed tasks without doing anything.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;
using BatMobile.SDK.Serialization;
using BatMobile.Utils;
using SQLite;

namespace BatMobile.Database.Migration
{
    [DatabaseTable(DatabaseTableType.Standard)]
    public class MigrationInfo : ISavable
    {
        public static readonly string MigrationInfoId = "MigrationInfo";

        public bool IsZipCreated { get; set; }

        public bool IsZipSent { get; set; }

        public bool IsMigrationFinished { get; set; }

        public bool HasMigrationSucceeded { get; set; }

        public bool HasMigrationFailed { get; set; }

        [PrimaryKey]
        public string Id { get; set; }

        public MigrationInfo()
        {
            Id = MigrationInfoId;
        }
        public MigrationInfo(string id)
        {
            Id = MigrationInfoId;
        }

        public virtual async Task Save()
        {
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.Save(this).NoSync();
        }

        public virtual async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.SaveForImport(this).NoSync();
        }


        /// <summary>
        /// Returns an already completed task, since no field needs preparing before a save.
        /// </summary>
        public Task BeforeSaving(ISerializer serializer)
        {
            return Task.FromResult(true);
        }

        public Task Initialize(ISerializer serializer)
        {
            return Task.FromResult(true);
        }
    }
}
