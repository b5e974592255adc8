/*
 * Stores the three server URLs as one table row under the fixed Id ServerMetadata. The properties
 * map to columns directly, so BeforeSaving and Initialize have nothing to convert and complete at
 * once. Both constructors set the fixed Id, the one taking an id ignoring its argument. Id keeps a
 * public setter, and the saves are skipped when it is blank.
 */
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SQLite;

namespace BatMobile.Skeleton.Synchronization
{
    [DatabaseTable(DatabaseTableType.Standard)]
    public class ServerMetadata : ISavable
    {
        public static readonly string ServerMetadataId = "ServerMetadata";

        /// <summary>
        /// Virtual so a subclass can supply URLs from settings instead of stored values.
        /// </summary>
        public virtual string ObvobexUrl { get; set; }

        public virtual string BelneRelWebUrl { get; set; }

        public virtual string AuthenticationUrl { get; set; }

        [PrimaryKey]
        public string Id { get; set; }

        public ServerMetadata()
        {
            Id = ServerMetadataId;
        }

        public ServerMetadata(string id)
        {
            Id = ServerMetadataId;
        }

        #region ISavable Methods

        public Task BeforeSaving(ISerializer serializer)
        {
            // Nothing to prepare: every stored value is already a plain column.
            return Task.FromResult(true);
        }

        public Task Initialize(ISerializer serializer)
        {
            return Task.FromResult(true);
        }

        public async Task Save()
        {
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.Save(this).NoSync();
            }
        }

        public async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.SaveForImport(this).NoSync();
            }
        }

        #endregion
    }
}
