/*
 * Replaces the locally stored affectations with fresh copies from the server. It handles two sets
 * in turn, plain affectations and then site-group affectations, each fetched whole as a
 * dictionary. For each set, every stored record of that type is deleted and then the fetched
 * values are bulk-saved. The second set is fetched only after the first has been fully replaced.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Synchronization.Services.Referentiel;
using BatMobile.Utils;
using BatMobile.Site.Affectations;

namespace BatMobile.Skeleton.Synchronization.Affectations
{
    public class AffectationsSynchronizer
    {
        public AffectationsSynchronizer()
        {
        }

        public async Task SynchronizeAffectationsAsync()
        {
            var affectationsService = new BatMobile.Synchronization.Services.Referentiel.AffectationsService();
            var affectationsDict = await affectationsService.GetAffectationsAsync().NoSync();
            await this.ManageAffectationsAsync(affectationsDict).NoSync();
            var affectationsSiteGroupService = new BatMobile.Synchronization.Services.Referentiel.AffectationsSiteGroupService();
            var affectationsSiteGroupDict = await affectationsSiteGroupService.GetAffectationsAsync().NoSync();
            await ManageAffectationsAsync(affectationsSiteGroupDict).NoSync();
        }

        /// <summary>
        /// T is inferred from the dictionary's value type, so a call clears only records of its own
        /// type. An empty dictionary leaves that type empty. If the save throws after the delete,
        /// that type stays empty until the next sync.
        /// </summary>
        async Task<IEnumerable<T>> ManageAffectationsAsync<T>(Dictionary<string, T> affectationsDictionary) where T: AffectationBase
        {
            //Delete Affectations
            await UserSpaceDatabaseManager.Instance.DeleteAllAsync<T>();
            //Save Affectations
            await GenericSaver.SaveOrUpdateBulkForImport(affectationsDictionary.Values).NoSync();

            return affectationsDictionary.Values;
        }
    }
}
