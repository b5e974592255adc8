using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Database;
using BatMobile.Services;
using BatMobile.SDK.Serialization;
using BatMobile.Site.Flags;
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Save
{
    /// <summary>
    ///     This class serializes an object and saves it to the hard disk.
    /// </summary>
    public static class GenericSaver
    {
        #region Properties, Indexers

        private static ISerializer Serializer = ApplicationServices.SerializerProvider.GetSerializer();

        #endregion


        #region Methods

        /// <summary>
        /// Compares the stored copy with the item by their serialized text. An item that is not
        /// found, or that does not load as ISavable, always counts as changed.
        /// </summary>
        private static async Task<bool> HasItemChanged(ISavable item)
        {
            string type = item.GetType().Name;

            object dbItem = await UserSpaceDatabaseManager.Instance.Get(item.Id, type).NoSync();

            var doc = dbItem as ISavable;
            if(doc != null)
            {
                // The stored copy is initialized before serializing, as LazySerialization does for
                // loaded items, so both sides are compared in the same state.
                await doc.Initialize(Serializer).NoSync();   // init history
                var serializedDbItem = dbItem != null ? await Serializer.SerializeAsync(dbItem) : "";
                var serializedItem = await Serializer.SerializeAsync(item).NoSync();
                // Plain string comparison: any difference in the serialized text means the item
                // gets saved.
                return !serializedDbItem.Equals(serializedItem);
            }

            return true;
        }

        /// <summary>
        ///     Test if the item can be saved on disk (hard drive).
        /// </summary>
        /// <param name="item">The source document.</param>
        /// <returns>True if the item has changed since last save</returns>
        public static async Task<bool> CanSave(ISavable item)
        {
            bool hasItemChanged = await HasItemChanged(item).NoSync();
            return hasItemChanged;
        }

        /// <summary>
        ///     Serialize an object to a file.
        /// </summary>
        /// <param name="item">The source document.</param>
        /// <returns>True if / once the item has been saved on disk (hard drive).</returns>
        public static async Task<bool> Save(ISavable item)
        {
            IAncestorChild doc;
            if(item != null)
            {
                // BeforeSaving runs before the change check, so whatever it modifies is part of
                // the comparison.
                await item.BeforeSaving(Serializer).NoSync();
                if(await CanSave(item).NoSync())
                {
                    var syncDoc = item as ISynchronizable;
                    if(syncDoc != null)
                    {
                        // A document marked ToRemove stays ToRemove and every other flag becomes
                        // ToUpdate. This happens only after a change is found, so an unchanged item
                        // keeps its flag and last editor.
                        syncDoc.ActionFlag = syncDoc.ActionFlag == ActionFlag.ToRemove ? ActionFlag.ToRemove : ActionFlag.ToUpdate;
                        syncDoc.LastEditor = ApplicationServices.Session.CurrentUser.UserKey;
                    }
                    await UserSpaceDatabaseManager.Instance.SaveOrUpdateAsync(item).NoSync();

                    // Only DocumentBase items that are also IAncestorChild refresh their
                    // ancestor's local synchronization state.
                    if(item is DocumentBase && (doc = item as IAncestorChild) != null)
                    {
                        string siteId = doc.GetAncestorId();
                        await LocalAncestorSynchronizationStateHelper.UpdateStateAsync(siteId, null, true).NoSync();
                    }
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        ///     Serialize a list of objects.
        /// </summary>
        /// <param name="items">The objects.</param>
        /// <returns></returns>
        public static async Task SaveBulk(IEnumerable<ISavable> items)
        {
            // items is enumerated twice, here and in the bulk save, so it should be a materialized
            // collection. A lazily built sequence would hand fresh objects, without the flag
            // updates, to the database. Unchanged and null items are still passed to the bulk
            // save.
            foreach(var item in items)
            {
                if(item != null)
                {
                    await item.BeforeSaving(Serializer).NoSync();
                    if(await CanSave(item).NoSync())
                    {
                        var syncDoc = item as ISynchronizable;
                        if(syncDoc != null)
                        {
                            syncDoc.ActionFlag = syncDoc.ActionFlag == ActionFlag.ToRemove ? ActionFlag.ToRemove : ActionFlag.ToUpdate;
                            syncDoc.LastEditor = ApplicationServices.Session.CurrentUser.UserKey;
                        }
                    }
                }
            }
            await UserSpaceDatabaseManager.Instance.SaveOrUpdateBulkAsync(items).NoSync();
        }

        /// <summary>
        ///     Serialize an object to a file.
        /// </summary>
        /// <param name="item">The source document.</param>
        /// <param name="databaseManager">The destination database</param>
        /// <returns>A task.</returns>
        public static async Task SaveForImport(ISavable item, DatabaseManagerBase databaseManager = null)
        {
            // Import path: no change check and no flag or editor update. The item is cached before
            // the write, so later loads by id return this instance.
            await item.BeforeSaving(Serializer).NoSync();
            SerializationCache.Instance.AddObject(item.Id, item);
            // Falls back to the user-space database when none is given.
            databaseManager = databaseManager ?? UserSpaceDatabaseManager.Instance;
            await databaseManager.SaveOrUpdateAsync(item).NoSync();
        }

        /// <summary>
        ///     Serialize a list of objects.
        /// </summary>
        /// <param name="items">The objects.</param>
        /// <returns></returns>
        public static async Task SaveOrUpdateBulkForImport(IEnumerable<ISavable> items)
        {
            foreach(var item in items)
            {
                await item.BeforeSaving(Serializer).NoSync();
                SerializationCache.Instance.AddObject(item.Id, item);
            }
            // Differs from SaveBulkForImport only by calling SaveOrUpdateBulkAsync instead of
            // SaveBulkAsync.
            await UserSpaceDatabaseManager.Instance.SaveOrUpdateBulkAsync(items).NoSync();
        }

        /// <summary>
        ///     Serialize a list of objects.
        /// </summary>
        /// <param name="items">The objects.</param>
        /// <returns></returns>
        public static async Task SaveBulkForImport(IEnumerable<ISavable> items)
        {
            foreach(var item in items)
            {
                await item.BeforeSaving(Serializer).NoSync();
                SerializationCache.Instance.AddObject(item.Id, item);
            }
            await UserSpaceDatabaseManager.Instance.SaveBulkAsync(items).NoSync();
        }

        /// <summary>
        ///     Deletes the serialized object.
        /// </summary>
        /// <param name="item">The source object.</param>
        public static async Task Delete(ISavable item)
        {
            // The cache entry is dropped first so a later load cannot return the deleted instance.
            SerializationCache.Instance.RemoveObject(item.Id);
            await UserSpaceDatabaseManager.Instance.DeleteAsync(item).NoSync();
        }

        
        /// <summary>
        ///     Deletes the serialized object.
        /// </summary>
        /// <param name="id">The objects identifier.</param>
        public static async Task Delete<T>(string id)
        {
            SerializationCache.Instance.RemoveObject(id);
            await UserSpaceDatabaseManager.Instance.DeleteAsync<T>(id).NoSync();
        }

        #endregion
    }
}
