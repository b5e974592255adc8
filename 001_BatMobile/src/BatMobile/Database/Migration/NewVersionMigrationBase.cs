/*
 * Gives a migration rule a version-based run condition; subclasses supply the work and the id
 * under which a finished run is recorded.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using System;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public abstract class NewVersionMigrationBase : IMigratorRule
    {
        protected readonly string _migrationVersion;

        public NewVersionMigrationBase(string migrationVersion)
        {
            _migrationVersion = migrationVersion;
        }

        public abstract Task ApplyRuleMigrationAsync(object parameter = null);
        public abstract string GetMigrationId();

        /// <summary>
        /// Returns true only when the highest site synchro version is known and lower than the
        /// migration version, and no ExecutedMigration is stored under GetMigrationId(). Example:
        /// "13.1.0" against "13.2.0" qualifies. A null synchro version returns false, and a
        /// malformed version string makes Version.Parse throw.
        /// </summary>
        public async Task<bool> CheckRuleConditionAsync(object parameter = null)
        {
            var instance = await SerializedSiteStates.GetInstanceAsync();
            var lastSynchroVersion = instance.GetMaxSiteSynchroVersion();
            var done = lastSynchroVersion != null && Version.Parse(lastSynchroVersion) < Version.Parse(_migrationVersion);

            if (done)
                done = await LazySerialization.GetAsync<ExecutedMigration>(GetMigrationId()) == null;

            return done;
        }
    }
}
