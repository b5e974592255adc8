/*
 * Stores the server's reported state (name, status, message and sequence hash) as a single
 * database record, whose fixed key makes each save replace the same row. Info turns the status
 * into display text, and it supplies wording when an Off or Maintenance state has no message.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Humanizer;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;

namespace BatMobile.Skeleton.Save
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SerializedServerState : ISavable
    {
        public static readonly string ID = nameof(SerializedServerState);

        [PrimaryKey]
        public string Id { get => ID; set { } }

        /// <summary>
        /// Computed from Status and Message and not stored as a column.
        /// </summary>
        [Ignore]
        public string Info
        {
            get
            {
                switch (Status)
                {
                    case ServerStateStatus.Off:
                        return string.IsNullOrEmpty(Message) ? Wording.Skeleton.cloudDisabled : Message;
                    case ServerStateStatus.Maintenance:
                        return string.IsNullOrEmpty(Message) ? Wording.Skeleton.maintenanceInProgress : Message;
                    default:
                        return Message;
                }
            }
        } 
        public string Name { get; set; }
        public ServerStateStatus Status { get; set; }
        public string Message { get; set; }
        public string SequenceHash { get; set; }


        /// <summary>
        /// No preparation is needed before saving or after loading, so both hooks return completed
        /// tasks.
        /// </summary>
        public Task BeforeSaving(BatMobile.SDK.Serialization.ISerializer serializer) => Task.FromResult(true);

        public Task Initialize(BatMobile.SDK.Serialization.ISerializer serializer) => Task.FromResult(true);

        /// <summary>
        /// Goes through GenericSaver.SaveForImport instead of GenericSaver.Save, which Save below
        /// uses.
        /// </summary>
        public virtual async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(this.Id))
            {
                await GenericSaver.SaveForImport(this).NoSync();
            }
        }

        public async Task Save()
        {
            if (!string.IsNullOrWhiteSpace(this.Id))
            {
                await GenericSaver.Save(this).NoSync();
            }
        }
    }
}
