/*
 * Rule that runs its supplied action when stored site states have synchronized sites but an empty
 * last-synchro dictionary.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using System;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public class VersionSynchroSiteMigration : IMigratorRule
    {
        private Func<Task> _applyRuleAction;

        public VersionSynchroSiteMigration(Func<Task> applyRuleAction)
        {
            _applyRuleAction = applyRuleAction;
        }

        public async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            await _applyRuleAction();
        }

        public async Task<bool> CheckRuleConditionAsync(object parameter = null)
        {
            // The record is read straight from storage by its ID.
            SerializedSiteStates siteStates = await LazySerialization.GetAsync<SerializedSiteStates>(SerializedSiteStates.ID);
            // A missing record yields false before either method is called.
            return siteStates != null && siteStates.IsLastSynchroDictEmpty() && siteStates.HasSynchronizedSites();
        }

        public string GetMigrationId()
        {
            return "VersionSynchroSiteMigration";
        }
    }
}
