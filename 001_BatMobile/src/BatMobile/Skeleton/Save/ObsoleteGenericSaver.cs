/*
 * Keeps objects as JSON files named by id under a folder given at construction, and reads them
 * back through its Serializer. SaveAsync serializes with full type names, compares the text with
 * the file already on disk and writes only when they differ; synchronizable items first get their
 * action flag and last editor updated. DeserializeAsync reads one file by id, as LazySerialization
 * does on a cache miss, while GetAllFiles, GetAllDirectories and LoadAll find entries by a server
 * type name pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Utils;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.Save
{
    /// <summary>
    ///     This class serializes an object and saves it to the hard disk. (Was made before switching to NoSQLite)
    /// </summary>
    [Obsolete]
    public class ObsoleteGenericSaver : SimpleGenericSerializer
    {

        #region Constructors, Destructor

        public ObsoleteGenericSaver(string path)
        {
            SerializationPath = path;
        }

        #endregion


        #region Methods

        protected async Task<bool> CanSaveAsync(string id, string newJson)
        {
            return await HasFileChangedAsync(id, newJson).NoSync();
        }

        /// <summary>
        /// A missing file or a null newJson counts as changed; otherwise the texts must match
        /// exactly, so any formatting difference also counts as a change.
        /// </summary>
        protected async Task<bool> HasFileChangedAsync(string id, string newJson)
        {
            string filePath = GetFilePath(id);
            if(await IOHelper.CheckFileExists(filePath).NoSync() && newJson != null)
            {
                string oldJson = await IOHelper.ReadFile(filePath).NoSync();
                return !newJson.Equals(oldJson);
            }
            return true;
        }

        /// <summary>
        /// For example, on Unix-style paths, "/data" and id "Site_ab" give "/data/Site_ab.json".
        /// </summary>
        protected string GetFilePath(string id)
        {
            return Path.Combine(SerializationPath, id + SerializationExtension);
        }

        /// <summary>
        ///     Serialize an object to a file.
        /// </summary>
        /// <param name="id">The name of the created file.</param>
        /// <param name="item">The source document.</param>
        /// <returns>True / once the item has been saved on disk (hard drive).</returns>
        public virtual async Task<bool> SaveAsync(string id, object item)
        {
            string filePath = GetFilePath(id);

            // TypeNameHandling.All makes this text carry type metadata for every object, and it is
            // this text that is compared against the file.
            JsonSerializerSettings serializationSettings = Serializer.BuildDefaultSerializerSettings();
            serializationSettings.TypeNameHandling = TypeNameHandling.All;
            var serializedItem = await Serializer.SerializeAsync(item, serializationSettings).NoSync();

            // Empty output is treated as nothing to save and the method returns false.
            bool result = !string.IsNullOrEmpty(serializedItem);
            
            if(result)
                result = await CanSaveAsync(id, serializedItem).NoSync();

            if(result)
            {
                var syncDoc = item as ISynchronizable;
                if (syncDoc != null)
                {
                    // Same flag rule as GenericSaver: ToRemove stays ToRemove, anything else
                    // becomes ToUpdate.
                    syncDoc.ActionFlag = syncDoc.ActionFlag == ActionFlag.ToRemove ? ActionFlag.ToRemove : ActionFlag.ToUpdate;
                    syncDoc.LastEditor = ApplicationServices.Session.CurrentUser.UserKey;
                    // Serialized again after the flag and editor change, through a call without
                    // the settings above, and that text is what is written.
                    serializedItem = await Serializer.SerializeAsync(item).NoSync();
                }
                await IOHelper.WriteFile(filePath, serializedItem, true).NoSync();
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Deserializes the object to a variable.
        /// </summary>
        /// <param name="id">The name of the file.</param>
        /// <returns>A new instance of the saved item.</returns>
        public async Task<(T, string)> DeserializeAsync<T>(string id) where T : class
        {
            // Any exception is logged and ends as (null, null), the same result as a missing file.
            try
            {
                var filePath = GetFilePath(id);
                if(await IOHelper.CheckFileExists(filePath).NoSync())
                {
                    string serializedItem = await IOHelper.ReadFile(filePath).NoSync();
                    return (await Serializer.DeserializeFromInternalObjectAsync<T>(serializedItem).NoSync(), serializedItem);
                }
            }
            catch(Exception e)
            {
                DebugHelper.ConsoleTrace(e.Message, DebugHelper.TraceType.Error);
            }
            return (null, null);
        }

        /// <summary>
        ///     Retrieves the files within this serializers serialization path.
        /// </summary>
        /// <returns></returns>
        public async Task<List<string>> GetAllFiles<T>()
        {
            string type = TypeNameHelper.GetServerTypeName(typeof(T));
            // The pattern is the server type name, "_.*" and the extension, e.g. "Site_.*.json"
            // for a type whose server name is Site.
            return (await IOHelper.GetFiles(SerializationPath, type + "_.*" + SerializationExtension).NoSync()).Select(file => file.Path).ToList();
        }

        public async Task<List<string>> GetAllDirectories<T>()
        {
            string type = TypeNameHelper.GetServerTypeName(typeof(T));
            return (await IOHelper.GetFolders(SerializationPath, type + "_.*").NoSync()).Select(dir => dir.Path).ToList();
        }

        public async Task<List<T>> LoadAll<T>() where T : class
        {
            var result = new List<T>();
            // Items that deserialize to null are skipped; exceptions from reading or deserializing
            // are not caught.
            foreach(var file in await IOHelper.GetFiles(SerializationPath, TypeNameHelper.GetServerTypeName(typeof(T)) + ".*" + SerializationExtension).NoSync())
            {
                var item = await Serializer.DeserializeFromInternalObjectAsync<T>(await IOHelper.ReadFile(file)).NoSync();
                if(item != null)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        #endregion

 
        #region Fields

        /// <summary>
        /// Folder that every file path of this instance is built under; set by the constructor.
        /// </summary>
        protected string SerializationPath;

        public static readonly string SerializationExtension = ".json";

        #endregion
    }
}
