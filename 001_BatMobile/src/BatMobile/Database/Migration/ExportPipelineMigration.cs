/*
 * Sets the export type of every stored export pipeline to Report.RapportReserves and writes them
 * all back in one bulk save. ApplyRuleMigrationAsync is the entry point, and GetMigrationId builds
 * the migration's identity from the version given to the constructor.
 */
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Export.Jobs;
using BatMobile.Export.Options;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using MoreLinq;

namespace BatMobile.Database.Migration
{
    public class ExportPipelineMigration : NewVersionMigrationBase
    {
        public ExportPipelineMigration(string migrationVersion) : base (migrationVersion)
        {
        }
        
        private async Task MigrateAllExportPipelines()
        {
            var pipelines = await ExportAccessor.GetAllExportPipelinesAsync().NoSync();
            pipelines.ForEach(pipeline => pipeline.ExportType = Report.RapportReserves);
            await GenericSaver.SaveOrUpdateBulkForImport(pipelines);
        }
        
        
        public override async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            await MigrateAllExportPipelines().NoSync();
        }
        
        public override string GetMigrationId()
        {
            // The id includes the version, so a version of "2.0" gives "ExportPipeline_2.0" and
            // each version gets a distinct id.
            return "ExportPipeline_"+_migrationVersion;
        }
    }
}
