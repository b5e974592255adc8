/*
 * Keeps a second sequence store with the same key formatting, JSON persistence and mutators as its
 * base, but under its own fixed Id and its own lock, so user sequences sit in a separate row from
 * the general ones.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Nito.AsyncEx;
using SQLite;

namespace BatMobile.Skeleton.Synchronization
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SerializedSynchroUsersSequences : SerializedSynchroSequences
    {
        private static readonly AsyncLock _mutex = new AsyncLock();

        /// <summary>
        /// Hides the base ID, giving this store a different primary key.
        /// </summary>
        private static readonly string ID = "SerializedSynchroUsersSequences";

        [PrimaryKey]
        public override string Id
        {
            get => ID;
            set
            {
            }
        }

        public SerializedSynchroUsersSequences()
        {
        }

        public SerializedSynchroUsersSequences(string id)
            : this()
        {
            // The overridden setter ignores the value, so Id stays ID.
            Id = id;
        }

        public new static async Task<SerializedSynchroUsersSequences> GetInstanceAsync()
        {
            using (await _mutex.LockAsync())
            {
                return await LazySerialization.GetOrCreateAsync<SerializedSynchroUsersSequences>(ID).NoSync();
            }
        }
    }
}
