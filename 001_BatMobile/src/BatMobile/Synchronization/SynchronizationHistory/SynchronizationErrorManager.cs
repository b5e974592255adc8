/*
 * Stores synchronization failures locally as SynchronizationError records and prunes those older
 * than 30 days. SaveExceptions saves first and then prunes, both inside one try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Services;
using BatMobile.SynchronizationHistory;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Synchronization.SynchronizationHistory
{
    public static class SynchronizationErrorManager
    {
        /// <summary>
        /// Errors whose age is strictly greater than this span are deleted, so an error exactly 30
        /// days old stays.
        /// </summary>
        private static readonly TimeSpan _synchronizationErrorLifeTime = TimeSpan.FromDays(30);

        private static async Task DeleteOldSynchronizationErrors()
        {
            // Loads every stored error, keeps those older than the lifetime measured against
            // DateTime.Now, and deletes them in one many-delete call.
            await (await SynchronizationErrorAccessor
                        .GetSynchronizationErrorsAsync())
                        .Where(error => DateTime.Now - error.Date > _synchronizationErrorLifeTime)
                        .DeleteSynchronizationErrorManyAsync()
                        .NoSync();


        }

        public static async Task SaveExceptions(Exception genericException, IEnumerable<BatMobile.Skeleton.Synchronization.Sites.SiteSynchronizationResult> results = null)
        {
            // Any exception is caught and dropped, so callers never see a failure from here, and a
            // failed save skips the pruning.
            try
            {
                // Either argument may be null. A non-null exception adds one record, and non-null
                // results add one record per result.
                if (genericException!=null)
                {
                    await Skeleton.Save.GenericSaver.Save(new Site.Models.SynchronizationError(genericException))
                                                    .NoSync();
                }

                if (results!=null)
                {
                    foreach (var result in results)
                    {
                        await Skeleton.Save.GenericSaver.Save(new Site.Models.SynchronizationError(result.Exception))
                                                        .NoSync();
                    }
                }

                await DeleteOldSynchronizationErrors().NoSync();
            }
            catch (Exception)
            {
            }
        }
    }
}
