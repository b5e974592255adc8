/*
 * Wraps a caller-supplied async action as a migration rule that runs only for installs last
 * synchronized before version 14.0.0 and only when no executed-migration record is stored under
 * its id. CheckRuleConditionAsync makes that decision, and ApplyRuleMigrationAsync just invokes
 * the delegate.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;

namespace BatMobile.Database.Migration
{
    public class GedAttachmentsMigration : IMigratorRule 
    {
        const string _gedAttachmentsMigrationVersion = "14.0.0";
        
        private Func<Task> _applyRuleAction;

        public GedAttachmentsMigration(Func<Task> applyRuleAction)
        {
            _applyRuleAction = applyRuleAction;
        }

        public async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            await _applyRuleAction();
        }

        public async Task<bool> CheckRuleConditionAsync(object parameter = null)
        {
            var siteStates = await SerializedSiteStates.GetInstanceAsync();
            
            // A null result means no synchronization is recorded, so the rule does not apply. A
            // value such as "13.2.1" compares below "14.0.0" and passes the version test.
            string lastSynchroVersion = siteStates.GetMaxSiteSynchroVersion();
            
            // If there is a synchro version and the version is less than the ged feature version
            if (lastSynchroVersion != null && Version.Parse(lastSynchroVersion) < Version.Parse(_gedAttachmentsMigrationVersion) 
                                           && (await LazySerialization.GetAsync<ExecutedMigration>(GetMigrationId(), null) == null))
            {
                return true;
            }

            return false;
        }

        public string GetMigrationId()
        {
            return "GedAttachmentsMigration";
        }
    }
}
