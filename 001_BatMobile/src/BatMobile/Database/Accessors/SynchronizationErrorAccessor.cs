/*
 * Reads and deletes stored synchronization errors. Reading queries their ids from the
 * SynchronizationError table and loads them in bulk through LazySerialization. Deleting evicts the
 * same ids from the serialization cache before removing the rows.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Site.Models;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Database.Accessors
{
    public static class SynchronizationErrorAccessor
    {
        public static async Task<IEnumerable<SynchronizationError>> GetSynchronizationErrorsAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query("SELECT Id FROM SynchronizationError").NoSync();
            return await LazySerialization.GetBulkAsync<SynchronizationError>(ids).NoSync();
        }

        public static async Task DeleteSynchronizationErrorManyAsync(this IEnumerable<SynchronizationError> notes)
        {
            // A null or empty sequence does nothing, so neither the cache nor the database is
            // touched.
            if (notes?.Any() == true)
            {
                var ids = notes.Select(n => n.Id).ToList();
                SerializationCache.Instance.RemoveObjects(ids);
                await UserSpaceDatabaseManager.Instance.DeleteManyAsync(typeof(SynchronizationError), ids).NoSync();
            }
        }
    }
}
