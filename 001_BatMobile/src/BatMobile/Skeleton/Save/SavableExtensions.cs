/*
 * Extension methods let callers load stored objects straight from their id strings and save
 * ISavable objects without calling the storage classes directly. Loading is forwarded unchanged to
 * LazySerialization, and both save methods first check the object's Id before handing it to
 * GenericSaver.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Save
{
    public static class SavableExtensions
    {
        /// <summary>
        /// The object stored under this id (see LazySerialization.GetAsync).
        /// </summary>
        public static Task<T> GetAsync<T>(this string id) where T : class, ISavable, new() => LazySerialization.GetAsync<T>(id);

        /// <summary>
        /// The objects stored under these ids (see LazySerialization.GetBulkAsync).
        /// </summary>
        public static Task<IEnumerable<T>> GetBulkAsync<T>(this IEnumerable<string> ids) where T : class, ISavable, new() => LazySerialization.GetBulkAsync<T>(ids);

        public static async Task SaveAsync(this ISavable savable)
        {
            // An object whose Id is null, empty or whitespace is skipped: the returned task
            // completes without calling GenericSaver, and no error reports that nothing was saved.
            if (!string.IsNullOrWhiteSpace(savable.Id))
            {
                await GenericSaver.Save(savable).NoSync();
            }
        }

        public static async Task SaveForImportAsync(this ISavable savable)
        {
            if (!string.IsNullOrWhiteSpace(savable.Id))
            {
                // The same Id guard as SaveAsync applies, and null is passed as the second
                // argument.
                await GenericSaver.SaveForImport(savable, null).NoSync();
            }
        }
    }
}
