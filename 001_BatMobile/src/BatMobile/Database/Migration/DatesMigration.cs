/*
 * Migration rule that runs a caller-supplied action when site data was last synchronized with a
 * version older than 8.1.0 and no execution of this rule has been recorded yet.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;

namespace BatMobile.Database.Migration
{
    public class DatesMigration : IMigratorRule
    {
        private const string _datesMigrationVersion = "8.1.0";

        private readonly Func<Task> _applyRuleAction;

        public DatesMigration(Func<Task> applyRuleAction)
        {
            _applyRuleAction = applyRuleAction;
        }

        public async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            await _applyRuleAction();
        }

        public async Task<bool> CheckRuleConditionAsync(object parameter = null)
        {
            string lastSynchroVersion = (await SerializedSiteStates.GetInstanceAsync()).GetMaxSiteSynchroVersion();
            // A null version means nothing was synchronized, so the rule is skipped; for example
            // "8.0.3" parses below "8.1.0" and passes on to the executed-migration lookup keyed by
            // GetMigrationId.
            bool condition = lastSynchroVersion != null && (Version.Parse(lastSynchroVersion) < Version.Parse(_datesMigrationVersion));
            if (condition)
                condition = (await LazySerialization.GetAsync<ExecutedMigration>(GetMigrationId(), null)) == null;

            return condition;
        }

        public string GetMigrationId()
        {
            return nameof(DatesMigration);
        }
    }
}
