/*
 * Runs the data migrations in a fixed order. ApplyMigratorRulesAsync walks Rules, asks each rule
 * whether its condition holds for the given parameter, applies it if so and then saves an
 * ExecutedMigration record under the rule's id, which rules such as PlanScaleMigration read to
 * avoid running twice. MigrateAsync hands one object to a migrator registered for its type.
 */
using BatMobile.Sites;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public static class Migrator
    {
        /// <summary>
        /// List order is run order, so the Ged table is converted before later rules are checked;
        /// several entries share InitSynchroVersions as their action.
        /// </summary>
        private static readonly List<IMigratorRule> Rules = new List<IMigratorRule>()
        {
            new TableToTablePropMigration("Ged", "MyBaseDoc", async () => await GedMigrator.MigrateGedToMyBaseDoc().NoSync()),
            new SynchroFlagsMigration(async m=> await SynchroFlagsMigrator.CreateLocalSiteSynchronizationStatesAsync(m).NoSync()),
            new VersionSynchroSiteMigration(async () =>await VersionSynchroSiteMigrator.InitSynchroVersions().NoSync()),
            new DatesMigration(async () =>await DatesMigrator.UpdateDates().NoSync()),
            new PlanScaleMigration(async () => await VersionSynchroSiteMigrator.InitSynchroVersions().NoSync()),
            new NewVersionMigration("9.0.0"),
            new NewVersionMigration("9.1.0"),
            new NewVersionMigration("9.2.0"),
            new ProfilsMigration("9.3.1", async () =>await ProfilsMigrator.MigrateAllProfilsAsync()),
            new CleanCacheMigration(),
            new ExportPipelineMigration("10.2.0"),
            new ReportOptionsTemplatePhotosMigration(),
            new NewVersionMigration("13.1.0"),
            new OrganizationLicencesMigration(),
            new NewVersionMigration("13.2.0"),
            new GedAttachmentsMigration(async () => await GedAttachmentsMigrator.UpdateFilesAttachmentsBlobs().NoSync())
        };

        private static readonly Dictionary<Type, Func<object, Task>> _typeMigrators = new Dictionary<Type, Func<object, Task>>();

        public static async Task ApplyMigratorRulesAsync(object parameter = null)
        {
            foreach (var rule in Rules)
            {
                if (await rule.CheckRuleConditionAsync(parameter).NoSync())
                {
                    await rule.ApplyRuleMigrationAsync(parameter).NoSync();
                    // Written only after the rule's task completes; an exception from a rule ends
                    // the loop, and later rules are not checked.
                    await new ExecutedMigration(rule.GetMigrationId()).Save().NoSync();
                }
            }
        }

        public static Task MigrateAsync(object obj)
        {
            var type = obj.GetType();
            // Lookup uses the exact runtime type, so a subclass of a registered type gets the
            // completed task; a null obj throws on GetType.
            if (_typeMigrators.ContainsKey(type))
            {
                return _typeMigrators[type](obj);
            }
            return Task.FromResult(true);
        }
    }
}
