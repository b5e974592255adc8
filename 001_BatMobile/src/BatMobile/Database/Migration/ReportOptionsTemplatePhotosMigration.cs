/*
 * Sets up the newer photo sub-section flags on every report options template for data synchronized
 * before 12.3.1, and saves them all.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using MoreLinq;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public class ReportOptionsTemplatePhotosMigration : NewVersionMigrationBase
    {
        public ReportOptionsTemplatePhotosMigration() : base("12.3.1")
        {
        }

        public override async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            var templates = await ReferentielAccessor
                .GetAllReportOptionsTemplatesAsync()
                .NoSync();

            // The old Photos flag becomes the defects sub-section value, and the correction
            // sub-section starts off disabled. A template with Photos true ends up with defects
            // true and correction false.
            templates.ForEach(t =>
            {
                t.PhotosDefectsSubSection = t.Photos;
                t.PhotosCorrectionSubSection = false;
            });

            // Every loaded template is saved, changed or not.
            await GenericSaver.SaveOrUpdateBulkForImport(templates);
        }

        public override string GetMigrationId() => $"ReportOptionsTemplatePhotosMigration_{_migrationVersion}";
    }
}
