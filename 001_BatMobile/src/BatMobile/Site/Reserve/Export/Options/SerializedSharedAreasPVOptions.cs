/*
 * Stores the shared-area minutes signatory switches for one root as a database row. The primary
 * key is computed as Prefix plus IdRoot each time it is read, and assignments to it are ignored,
 * so the key always follows IdRoot. Save delegates to SaveForImport, which hands the object to
 * GenericSaver.SaveForImport. The serialization hooks do no work and return completed tasks.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SQLite;

namespace BatMobile.Site.Reserve.Export.Options
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SerializedSharedAreasPVOptions : ISavable
    {
        #region Parameters.

        public static readonly string Prefix = "SerializedSharedAreasPVOptions";

        public string IdRoot { get; set; }

        [PrimaryKey]
        public string Id
        {
            get
            {
                return GetFileId(IdRoot);
            }
            // The setter is empty, so a deserializer or table mapper can assign Id without
            // changing it. The value always comes from IdRoot.
            set { }
        }

        public bool SignatorySyndic { get; set; }

        public bool SignatoryConseil { get; set; }

        #endregion Parameters.

        #region Constructor.

        public SerializedSharedAreasPVOptions()
        {
            // For the deserializer.
        }

        /// <summary>
        /// The id argument is not stored, and the key is derived from idRoot alone. New options
        /// start with SignatorySyndic on and SignatoryConseil off.
        /// </summary>
        public SerializedSharedAreasPVOptions(string idRoot, string id)
        {
            IdRoot = idRoot;

            SignatorySyndic = true;
            SignatoryConseil = false;
        }

        #region Identifier.

        /// <summary>
        /// Plain concatenation: for IdRoot "abc" the id is "SerializedSharedAreasPVOptionsabc", and
        /// a null IdRoot gives Prefix alone.
        /// </summary>
        public static string GetFileId(string idRoot)
        {
            return Prefix + idRoot;
        }

        #endregion Identifier.

        #endregion Constructor.

        #region Actions.

        public virtual async Task Save()
        {
            await SaveForImport().NoSync();
        }

        #endregion Actions.

        #region Serialization.

        /// <summary>
        /// No-op: there are no blobs to prepare, and the completed task lets callers await it like
        /// the other savers.
        /// </summary>
        public Task BeforeSaving(ISerializer serializer)
        {
            return Task.FromResult(true);
        }

        public Task Initialize(ISerializer serializer)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Serializes and saves the document for export import. Useful for transactions.
        /// </summary>
        /// <returns></returns>
        public virtual async Task SaveForImport()
        {
            // Id always begins with Prefix, and Prefix is not blank, so this check passes for any
            // IdRoot, including null.
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.SaveForImport(this, null).NoSync();
            }
        }

        #endregion Serialization.
    }
}
