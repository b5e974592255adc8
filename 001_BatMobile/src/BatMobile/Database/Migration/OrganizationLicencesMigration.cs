/*
 * Deletes the OrganizationLicensesDto table as a one-time migration for data last synchronized
 * before 13.2.0.
 */
using BatMobile.Utils;
using System;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public class OrganizationLicencesMigration : NewVersionMigrationBase
    {
        public OrganizationLicencesMigration() : base("13.2.0")
        {

        }

        private async Task MigrateOrganizationLicensesTable()
        {
            try
            {
                // Any exception from the delete is swallowed, so applying the rule completes
                // either way.
                await UserSpaceDatabaseManager.Instance.DeleteTableAsync("OrganizationLicensesDto");
            }
            catch (Exception)
            {
                // Ne rien faire
            }
        }

        public override string GetMigrationId() => $"OrganizationLicenses{_migrationVersion}";

        public override async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            await MigrateOrganizationLicensesTable().NoSync();
        }
    }
}
