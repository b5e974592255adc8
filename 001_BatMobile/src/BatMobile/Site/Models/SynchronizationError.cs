/*
 * Records an exception as a row in a standard database table, keeping its type, message, stack
 * trace, UTC time and app version. Save goes through SaveForImport to GenericSaver, while the
 * BeforeSaving and Initialize hooks finish at once without doing any work.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SQLite;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BatMobile.Site.Models
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SynchronizationError : ISavable
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string Message { get; set; }
        public string Type { get; set; }
        public DateTime Date { get; set; }
        public string Version { get; set; }
        public string StackTrace { get; set; }

        public SynchronizationError()
        {
        }

        public SynchronizationError(Exception exception)
        {
            Type = exception.GetType().FullName;
            Message = exception.Message;
            StackTrace = exception.StackTrace;

            Date = DateTime.UtcNow;
            // The key is the tick count of the capture time, so two errors made within the same
            // tick get the same Id.
            Id = Date.Ticks.ToString();
            Version = VersionTracking.CurrentVersion;
        }

        public Task BeforeSaving(ISerializer serializer)
        {
            return Task.FromResult(true);
        }

        public Task Initialize(ISerializer serializer)
        {
            return Task.FromResult(true);
        }

        public async Task Save()
        {
            await SaveForImport().NoSync();
        }

        public async Task SaveForImport()
        {
            // A record without an Id, such as one made by the empty constructor and never filled,
            // is skipped instead of saved.
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.SaveForImport(this, null).NoSync();
            }
        }
    }
}
