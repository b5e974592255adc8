/*
 * Wraps a caller-supplied async action as a migration rule with a version-based run condition. Its
 * id is "Profils_" plus the version.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using System;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public class ProfilsMigration : IMigratorRule
    {
        private readonly string _migrationVersion;
        private Func<Task> _applyRuleAction;

        public ProfilsMigration(string migrationVersion, Func<Task> applyRuleAction)
        {
            _migrationVersion = migrationVersion;
            _applyRuleAction = applyRuleAction;
        }

        public async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            // The action from the constructor is invoked as is, and a null action is not guarded
            // against.
            await _applyRuleAction.Invoke();
        }

        public async Task<bool> CheckRuleConditionAsync(object parameter = null)
        {
            var instance = await SerializedSiteStates.GetInstanceAsync();
            var lastSynchroVersion = instance.GetMaxSiteSynchroVersion();
            // True only when a site synchro version exists and is older than this rule's version.
            // With "12.0.0" against "12.1.0", the rule becomes a candidate.
            var done = lastSynchroVersion != null && Version.Parse(lastSynchroVersion) < Version.Parse(_migrationVersion);

            if (done)
                done = await LazySerialization.GetAsync<ExecutedMigration>(GetMigrationId()) == null;

            return done;
        }

        public string GetMigrationId()
        {
            return $"Profils_{_migrationVersion}";
        }
    }
}
