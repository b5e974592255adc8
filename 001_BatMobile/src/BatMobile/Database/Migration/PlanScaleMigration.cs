/*
 * Rule that runs its supplied action once when the highest site synchro version is older than
 * 8.2.0, using the saved ExecutedMigration record to avoid repeating.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using System;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public class PlanScaleMigration : IMigratorRule
    {
        private const string _planScaleMigrationVersion = "8.2.0";
        private Func<Task> _applyRuleAction;

        public PlanScaleMigration(Func<Task> applyRuleAction)
        {
            _applyRuleAction = applyRuleAction;
        }

        public async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            await _applyRuleAction();
        }

        public async Task<bool> CheckRuleConditionAsync(object parameter = null)
        {
            //Check si la derniere version est antérieure a la version de la migration
            string lastSynchroVersion = (await SerializedSiteStates.GetInstanceAsync()).GetMaxSiteSynchroVersion();
            // A null version means no synchronized site, so the rule is skipped; with "8.1.5",
            // 8.1.5 < 8.2.0 holds and the record check follows. A string Version.Parse cannot read
            // throws.
            bool applyRule = lastSynchroVersion != null && (Version.Parse(lastSynchroVersion) < Version.Parse(_planScaleMigrationVersion));
            if (applyRule)
                applyRule = await LazySerialization.GetAsync<ExecutedMigration>(GetMigrationId()) == null;

            return applyRule;
        }

        public string GetMigrationId()
        {
            return "PlanScaleMigration";
        }
    }
}
