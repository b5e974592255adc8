/*
 * Reads and deletes referentiel data in the user-space database. The tables involved are found by
 * reflection, as the types marked with the ReferentielTable attribute. Each getter fetches all Ids
 * stored for one type, then bulk-loads the objects through LazySerialization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BatMobile.Referentiel;
using BatMobile.Site.Audit.Elements.Options;
using BatMobile.Site.CompteRendu.Export;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Skeleton.Save;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Utils;

namespace BatMobile.Database.Accessors
{
    public static class ReferentielAccessor
    {
        private static IEnumerable<System.Type> GetReferentielTableTypes()
        {
            // Only types in the assembly that defines ReferentielTable are scanned. Because the
            // attribute lookup passes inherit false, a subclass of a marked type is not included
            // unless it carries the attribute itself.
            return typeof(ReferentielTable).GetTypeInfo().Assembly.GetTypes().Where(type => type.GetCustomAttributes(typeof(ReferentielTable), false).Any()).ToList();
        }

        public static async Task DeleteReferentielMany(IEnumerable<string> ids)
        {
            // The cache entries are evicted before the rows are deleted, so a later load cannot be
            // served a cached copy of a removed object.
            SerializationCache.Instance.RemoveObjects(ids);

            // The same Id list is sent to every referentiel table, because the code does not look
            // up which table holds each Id.
            foreach (var type in GetReferentielTableTypes())
            {
                await UserSpaceDatabaseManager.Instance.DeleteManyAsync(type, ids).NoSync();
            }
        }

        public static async Task<IEnumerable<ApplicationProfil>> GetAllProfilsAsync()
        {
            // Returns every stored profile. An empty table yields an empty bulk request.
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(ApplicationProfil));
            return await LazySerialization.GetBulkAsync<ApplicationProfil>(ids).NoSync();
        }

        public static async Task<IEnumerable<ReportOptionsTemplateModel>> GetAllReportOptionsTemplatesAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(ReportOptionsTemplateModel));
            return await LazySerialization.GetBulkAsync<ReportOptionsTemplateModel>(ids).NoSync();
        }

        public static async Task<IEnumerable<SiteMinuteReportOptionsTemplate>> GetAllSiteMinuteOptionsTemplatesAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(SiteMinuteReportOptionsTemplate));
            return await LazySerialization.GetBulkAsync<SiteMinuteReportOptionsTemplate>(ids).NoSync();
        }

        public static async Task<IEnumerable<SiteMinuteTemplate>> GetAllSiteMinuteTemplatesAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(SiteMinuteTemplate));
            return await LazySerialization.GetBulkAsync<SiteMinuteTemplate>(ids).NoSync();
        }

        public static async Task<IEnumerable<AuditReportOptionsTemplateModel>> GetAllAuditReportOptionsTemplatesAsync()
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(AuditReportOptionsTemplateModel));
            return await LazySerialization.GetBulkAsync<AuditReportOptionsTemplateModel>(ids).NoSync();
        }
    }
}
