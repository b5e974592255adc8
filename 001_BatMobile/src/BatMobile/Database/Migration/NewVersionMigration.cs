/*
 * Version-tagged rule whose action clears the stored synchro sequences through
 * VersionSynchroSiteMigrator.
 */
using BatMobile.Utils;
using System;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public class NewVersionMigration : NewVersionMigrationBase
    {
        public NewVersionMigration(string version) : base(version)
        {
        }

        public override async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            await VersionSynchroSiteMigrator.InitSynchroVersions().NoSync();
        }

        /// <summary>
        /// Dots become zeros, so "9.1.0" gives the id NewVersionMigration90100.
        /// </summary>
        public override string GetMigrationId() => "NewVersionMigration" + _migrationVersion.Replace('.', '0');
    }
}
