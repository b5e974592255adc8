/*
 * Stores one request slot as a single row in a global database table while exchanging it as JSON
 * with nested device, browser and application objects. The nested objects are ignored by SQLite
 * and the blob strings are ignored by JSON, so BeforeSaving must run before a write to fill the
 * blob columns, and Initialize must run after a read to rebuild the objects. Both save methods go
 * through the import saver on the global database manager.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using BatMobile.SDK.Serialization;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Licenses.Device
{
    [Serializable]
    [GlobalDatabaseTable]
    public class RequestSlotDto : ISavable
    {
        [JsonIgnore,PrimaryKey]
        public string Id { get => ID; set{ } }

        [JsonIgnore, Column("DeviceBlob")]
        public string DeviceBlob { get; set; }
        [JsonProperty("device"),Ignore]
        public DeviceDto Device { get; set; }
        [JsonIgnore, Column("BrowserBlob") ]
        public string BrowserBlob { get; set; }
        [JsonProperty("browser"), Ignore]
        public BrowserDto Browser { get; set; }
        [JsonIgnore, Column("ApplicationBlob")]
        public string ApplicationBlob { get; set; }
        [JsonProperty("application"), Ignore]
        public ApplicationDto Application { get; set; }

        public async Task BeforeSaving(ISerializer serializer)
        {
            DeviceBlob = await serializer.SerializeAsync(Device).NoSync();
            BrowserBlob = await serializer.SerializeAsync(Browser).NoSync();
            ApplicationBlob = await serializer.SerializeAsync(Application).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            // When deserialization returns null, an empty object takes its place, so Device,
            // Browser and Application are non-null after Initialize.
            Device = await serializer.DeserializeFromInternalObjectAsync<DeviceDto>(DeviceBlob).NoSync() ?? new DeviceDto();
            Browser = await serializer.DeserializeFromInternalObjectAsync<BrowserDto>(BrowserBlob).NoSync() ?? new BrowserDto();
            Application = await serializer.DeserializeFromInternalObjectAsync<ApplicationDto>(ApplicationBlob).NoSync() ?? new ApplicationDto();
        }

        public virtual async Task SaveForImport()
        {
            await GenericSaver.SaveForImport(this, GlobalDatabaseManager.Instance).NoSync();
        }

        /// <summary>
        /// Save only forwards to the virtual SaveForImport, so an override of SaveForImport changes
        /// both paths.
        /// </summary>
        public async Task Save()
        {
            await SaveForImport().NoSync();
        }

        public static readonly string ID = "SerializedRequestSlotDto";
    }
}
