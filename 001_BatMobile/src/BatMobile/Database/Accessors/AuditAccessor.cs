/*
 * Reads the audit data of one site from the local user-space database: modules, audits, the site's
 * form composition and the audit elements attached to plans, zones, "bien" parts or the whole
 * site. Most readers first run a SQL query for matching Id values, then hand those ids to
 * LazySerialization to load the objects. Element ids are split by type prefix before loading, so
 * elements from the three element tables come back together as AuditElementBase. Some getters also
 * create and save a default module or default audit when none is stored, so a read can write to
 * the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Audit;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.Elements.Copy;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Utils;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Database.Accessors
{
    public static class AuditAccessor
    {
        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; a null value stays null and so interpolates as empty text.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Loads the three element types in three bulk calls, so the result is grouped as simple,
        /// then meter, then surface elements, not in the order of the given ids.
        /// </summary>
        private static async Task<IEnumerable<AuditElementBase>> GetAuditElementsByIdsAsync(IEnumerable<string> ids)
        {
            SortElementsIds(ids, out List<string> simpleElementIds, out List<string> meterElementIds, out List<string> surfaceElementIds);

            var simpleElements = await LazySerialization.GetBulkAsync<AuditElement>(simpleElementIds).NoSync();
            var meterElements = await LazySerialization.GetBulkAsync<MeterAuditElement>(meterElementIds).NoSync();
            var surfaceElements = await LazySerialization.GetBulkAsync<SurfaceAuditElement>(surfaceElementIds).NoSync();

            return simpleElements.Concat(meterElements).Concat(surfaceElements);
        }

        /// <summary>
        /// Picks each id's list by its server type-name prefix; checks run in this order and the
        /// first match wins. An id that matches none of the three prefixes is dropped.
        /// </summary>
        private static void SortElementsIds(IEnumerable<string> ids, out List<string> simpleElementIds, out List<string> meterElementIds, out List<string> surfaceElementIds)
        {
            simpleElementIds = new List<string>();
            meterElementIds = new List<string>();
            surfaceElementIds = new List<string>();
            foreach (string id in ids)
            {
                if (id.StartsWith(TypeNameHelper.GetServerTypeName(typeof(AuditElement))))
                {
                    simpleElementIds.Add(id);
                }
                else if (id.StartsWith(TypeNameHelper.GetServerTypeName(typeof(SurfaceAuditElement))))
                {
                    surfaceElementIds.Add(id);
                }
                else if (id.StartsWith(TypeNameHelper.GetServerTypeName(typeof(MeterAuditElement))))
                {
                    meterElementIds.Add(id);
                }
            }
        }

        /// <summary>
        /// The default module is fetched or created first, its id is left out of the bulk load so
        /// it is not loaded twice, and it is appended last.
        /// </summary>
        public static async Task<IEnumerable<AuditModule>> GetAuditModulesBySiteAsync(string siteId)
        {
            var defaultAuditModule = await GetDefaultAuditModuleAsync(siteId).NoSync();
            var modulesIds = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {nameof(AuditModule)} WHERE IdRoot = '{EscapeSqlValue(siteId)}'").NoSync();
            var auditModules = await LazySerialization.GetBulkAsync<AuditModule>(modulesIds.Except(defaultAuditModule.Id.AsEnumerable())).NoSync();
            return auditModules.Append(defaultAuditModule);
        }

        /// <summary>
        /// If the default module for the site is not stored yet, one is built with IsDefault set
        /// and saved before it is returned, so later calls find it.
        /// </summary>
        public static async Task<AuditModule> GetDefaultAuditModuleAsync(string siteId)
        {
            var defaultAuditModule = await LazySerialization.GetAsync<AuditModule>(AuditModule.GetDefaultAuditModuleId(siteId)).NoSync();
            if (defaultAuditModule == null)
            {
                defaultAuditModule = new AuditModule(siteId, AuditModule.GetDefaultAuditModuleId(siteId))
                {
                    IsDefault = true
                };
                await defaultAuditModule.SaveForImport().NoSync();
            }

            return defaultAuditModule;
        }

        /// <summary>
        /// Makes sure the module's default audit exists: when the query results lack its id, it is
        /// created, saved and added at the end of the list.
        /// </summary>
        public static async Task<IEnumerable<Audit>> GetAuditsAsync(string siteId, string auditModuleId)
        {
            var auditsIds = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {nameof(Audit)} WHERE IdRoot = '{EscapeSqlValue(siteId)}' AND AuditModuleId = '{EscapeSqlValue(auditModuleId)}'").NoSync();
            var audits = (await LazySerialization.GetBulkAsync<Audit>(auditsIds).NoSync()).ToList();
            if (!audits.Any(audit => audit.Id == Audit.GetDefaultAuditId(auditModuleId)))
            {
                var defaultAudit = new Audit(siteId, auditModuleId, Audit.GetDefaultAuditId(auditModuleId));
                await defaultAudit.SaveForImport().NoSync();
                audits.Add(defaultAudit);
            }

            return audits;
        }

        /// <summary>
        /// Returns the first audit that is not closed, in list order, or null when every audit is
        /// closed.
        /// </summary>
        public static async Task<Audit> GetCurrentAuditAsync(string siteId, string auditModuleId)
        {
            var audits = await GetAuditsAsync(siteId, auditModuleId);
            return audits.FirstOrDefault(a => !a.IsClosed);
        }

        /// <summary>
        /// The cache object is keyed by CachedAuditElements.Prefix followed by the site id, and is
        /// created when missing.
        /// </summary>
        public static Task<CachedAuditElements> GetCachedAuditElementsAsync(string siteId)
        {
            return LazySerialization.GetOrCreateAsync<CachedAuditElements>(siteId, CachedAuditElements.Prefix + siteId);
        }

        /// <summary>
        /// Loads every element of the site with no audit or module filter, one query per table, in
        /// the order simple, surface, meter.
        /// </summary>
        public static async Task<IEnumerable<AuditElementBase>> GetAuditElementsBySiteAsync(string siteId)
        {
            var results = new List<AuditElementBase>();

            IEnumerable<string> pastilleIds = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM AuditElement WHERE IdRoot = '{EscapeSqlValue(siteId)}' ").NoSync();
            results.AddRange(await LazySerialization.GetBulkAsync<AuditElement>(pastilleIds).NoSync());

            IEnumerable<string> surfaceIds = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM SurfaceAuditElement WHERE IdRoot = '{EscapeSqlValue(siteId)}' ").NoSync();
            results.AddRange(await LazySerialization.GetBulkAsync<SurfaceAuditElement>(surfaceIds).NoSync());

            IEnumerable<string> meterIds = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM MeterAuditElement WHERE IdRoot = '{EscapeSqlValue(siteId)}' ").NoSync();
            results.AddRange(await LazySerialization.GetBulkAsync<MeterAuditElement>(meterIds).NoSync());

            return results;
        }

        /// <summary>
        /// Returns null when the site has no composition; when several exist, only a warning is
        /// traced and the first id returned by the query is loaded.
        /// </summary>
        public static async Task<AuditFormTemplateSettings> GetAuditSiteCompositionAsync(string siteId)
        {
            var siteSettingsIds = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {nameof(AuditFormTemplateSettings)} WHERE IdRoot = '{EscapeSqlValue(siteId)}'").NoSync();
            if (!siteSettingsIds.Any())
            {
                DebugHelper.ConsoleTrace($"Aucune composition trouvée pour le chantier {siteId}, pas normal", DebugHelper.TraceType.Warning);
                return null;
            }

            if (siteSettingsIds.Count() > 1)
            {
                DebugHelper.ConsoleTrace($"Plusieurs compositions trouvées pour le chantier {siteId}, pas normal", DebugHelper.TraceType.Warning);
            }

            return await LazySerialization.GetAsync<AuditFormTemplateSettings>(siteSettingsIds.First());
        }

        /// <summary>
        /// Keyed by "AuditFormTemplateSettingsChanges" followed by the site id, and created when
        /// missing.
        /// </summary>
        public static async Task<AuditFormTemplateSettingsChanges> GetAuditSiteCompositionChangesAsync(string siteId)
        {
            return await LazySerialization.GetOrCreateAsync<AuditFormTemplateSettingsChanges>(siteId, $"AuditFormTemplateSettingsChanges{siteId}");
        }

        public static async Task<IEnumerable<AuditElementBase>> GetElementsByPlanAndModuleAsync(string idPlan, string idModule, string auditId)
        {
            var ids = await GetElementIdsByPlanAndModuleAsync(idPlan, idModule, auditId).NoSync();
            return await GetAuditElementsByIdsAsync(ids).NoSync();
        }

        /// <summary>
        /// The three element tables are merged with UNION ALL over the same four columns so one
        /// filter applies to all of them. A null module drops the module condition: for plan P and
        /// audit A the query ends with WHERE IdPlan = 'P' AND AuditId = 'A'.
        /// </summary>
        public static async Task<IEnumerable<string>> GetElementIdsByPlanAndModuleAsync(string idPlan, string idModule, string auditId)
        {
            var subquery = "SELECT Id, AuditId, IdPlan, AuditModuleId";
            var query = "SELECT Id FROM ("
                        + $"{subquery} FROM {nameof(AuditElement)} UNION ALL"
                        + $" {subquery} FROM {nameof(MeterAuditElement)} UNION ALL"
                        + $" {subquery} FROM {nameof(SurfaceAuditElement)}"
                        + $") WHERE IdPlan = '{EscapeSqlValue(idPlan)}' AND AuditId = '{EscapeSqlValue(auditId)}' "
                        + ((idModule == null) ? string.Empty : $"AND AuditModuleId = '{EscapeSqlValue(idModule)}'");

            return await UserSpaceDatabaseManager.Instance.Query(query).NoSync();
        }

        /// <summary>
        /// Same query with no module filter, so elements of every module on the plan are returned.
        /// </summary>
        public static async Task<IEnumerable<string>> GetElementsIdsByPlanAsync(string idPlan, string auditId)
        {
            return await GetElementIdsByPlanAndModuleAsync(idPlan, null, auditId).NoSync();
        }

        public static async Task<IEnumerable<AuditElementBase>> GetElementsByPlanAsync(string idPlan, string auditId)
        {
            return await GetElementsByPlanAndModuleAsync(idPlan, null, auditId).NoSync();
        }



        /// <summary>
        /// Goes from a "bien" to its elements through the plans whose PredecessorId is that "bien".
        /// </summary>
        public static async Task<IEnumerable<AuditElementBase>> GetElementsByBienAndModuleAsync(string idBien, string idModule, string auditId)
        {
            var ids = await GetElementsIdsByBienAndModuleAsync(idBien, idModule, auditId).NoSync();
            return await GetAuditElementsByIdsAsync(ids).NoSync();
        }

        public static async Task<IEnumerable<AuditElementBase>> GetElementsByBienAsync(string idBien, string auditId)
        {
            return await GetElementsByBienAndModuleAsync(idBien, null, auditId);
        }

        /// <summary>
        /// Matches elements on any plan whose PredecessorId is the given "bien", within the audit
        /// and, when idModule is not null, the module.
        /// </summary>
        public static async Task<IEnumerable<string>> GetElementsIdsByBienAndModuleAsync(string idBien, string idModule, string auditId)
        {
            var subquery = "SELECT Id, AuditId, IdPlan, AuditModuleId";
            var query = "SELECT Id FROM ("
                        + $"{subquery} FROM {nameof(AuditElement)} UNION ALL"
                        + $" {subquery} FROM {nameof(MeterAuditElement)} UNION ALL"
                        + $" {subquery} FROM {nameof(SurfaceAuditElement)}"
                        + $") WHERE IdPlan IN("
                        + $" SELECT Id FROM {nameof(PlanModel)} WHERE"
                        + $" PredecessorId = '{EscapeSqlValue(idBien)}'"
                        + $" )"
                        + $"AND AuditId = '{EscapeSqlValue(auditId)}' "
                        + ((idModule == null) ? string.Empty : $"AND AuditModuleId = '{EscapeSqlValue(idModule)}'");
            return await UserSpaceDatabaseManager.Instance.Query(query).NoSync();
        }
        /// <summary>
        /// Builds only a WITH RECURSIVE prefix, so a SELECT must follow it. Starting from the given
        /// zone id, it keeps adding ZoneModel rows whose PredecessorId is already in the set; if
        /// zone Z1 has child Z2 and Z2 has child Z3, the set is Z1, Z2, Z3. UNION drops duplicate
        /// rows, so a row already in the set is not queued again.
        /// </summary>
        private static string GetRecursiveZoneSelectionQuery(string startingZoneId)
        {
            return "WITH RECURSIVE "
            + $"zonesFromSection(id) AS("
            + $" VALUES('{EscapeSqlValue(startingZoneId)}')"
            + $" UNION"
            + $" SELECT ZoneModel.Id"
            + $" FROM ZoneModel, zonesFromSection"
            + $" WHERE ZoneModel.PredecessorId = zonesFromSection.id"
            + $" ) ";
        }
        public static async Task<IEnumerable<AuditElementBase>> GetElementsByZoneAndModuleAsync(string idZone, string idModule, string auditId)
        {
            var ids = await GetElementsIdsByZoneAndModuleAsync(idZone, idModule, auditId).NoSync();
            return await GetAuditElementsByIdsAsync(ids).NoSync();
        }

        /// <summary>
        /// Matches plans whose PredecessorId is either a zone of the subtree itself or a "bien"
        /// whose PredecessorId is such a zone, then keeps the elements of those plans within the
        /// audit and optional module.
        /// </summary>
        public static async Task<IEnumerable<string>> GetElementsIdsByZoneAndModuleAsync(string idZone, string idModule, string auditId)
        {
            var subquery = "SELECT Id, AuditId, IdPlan, AuditModuleId";
            var query = GetRecursiveZoneSelectionQuery(idZone)
                + " SELECT Id FROM ("
                        + $"{subquery} FROM {nameof(AuditElement)} UNION ALL"
                        + $" {subquery} FROM {nameof(MeterAuditElement)} UNION ALL"
                        + $" {subquery} FROM {nameof(SurfaceAuditElement)}"
                        + $") WHERE IdPlan IN (SELECT Id FROM PlanModel WHERE PredecessorId IN"
                        + $" (SELECT BienModel.Id FROM BienModel WHERE BienModel.PredecessorId IN (SELECT * FROM zonesFromSection ) UNION SELECT * FROM zonesFromSection ) "
                        + $") "
                        + $"AND AuditId = '{EscapeSqlValue(auditId)}'  "
                        + ((idModule == null)
                            ? string.Empty : $"AND AuditModuleId = '{EscapeSqlValue(idModule)}'")
                        + $" ";
            return await UserSpaceDatabaseManager.Instance.Query(query).NoSync();
        }

        /// <summary>
        /// Dispatches on the id's type-name prefix, checking plan, then zone, then "bien"; any
        /// other id yields an empty list. A null id throws when StartsWith is called on it.
        /// </summary>
        public static async Task<IEnumerable<AuditElementBase>> GetElementsByPartAsync(string partBaseId, string moduleId, string auditId)
        {
            if (partBaseId.StartsWith(TypeNameHelper.GetServerTypeName(typeof(PlanModel))))
            {
                return await GetElementsByPlanAndModuleAsync(partBaseId, moduleId, auditId).NoSync();
            }

            if (partBaseId.StartsWith(TypeNameHelper.GetServerTypeName(typeof(ZoneModel))))
            {
                return await GetElementsByZoneAndModuleAsync(partBaseId, moduleId, auditId).NoSync();
            }

            if (partBaseId.StartsWith(TypeNameHelper.GetServerTypeName(typeof(BienModel))))
            {
                return await GetElementsByBienAndModuleAsync(partBaseId, moduleId, auditId).NoSync();
            }
            else
            {
                return new List<AuditElementBase>();
            }
        }

        /// <summary>
        /// Loads every element of the site for the audit, and for the module when one is given,
        /// whatever plan it sits on.
        /// </summary>
        public static async Task<IEnumerable<AuditElementBase>> GetElementsBySiteAndModuleAsync(
            string siteId,
            string idModule,
            string auditId)
        {
            var ids = await GetElementsIdsBySiteAndModuleAsync(siteId, idModule, auditId).NoSync();
            return await GetAuditElementsByIdsAsync(ids).NoSync();
        }

        /// <summary>
        /// Filters on IdRoot rather than IdPlan, so the subquery projects IdRoot instead of IdPlan.
        /// </summary>
        public static async Task<IEnumerable<string>> GetElementsIdsBySiteAndModuleAsync(
            string siteId,
            string idModule,
            string auditId)
        {
            var subquery = "SELECT Id,  IdRoot, AuditId, AuditModuleId";
            var query = "SELECT Id FROM ("
                        + $"{subquery} FROM {nameof(AuditElement)} UNION ALL"
                        + $" {subquery} FROM {nameof(MeterAuditElement)} UNION ALL"
                        + $" {subquery} FROM {nameof(SurfaceAuditElement)}"
                        + $") WHERE IdRoot = '{EscapeSqlValue(siteId)}'"
                        + $"AND AuditId = '{EscapeSqlValue(auditId)}'  "
                        + ((idModule == null)
                            ? string.Empty : $"AND AuditModuleId = '{EscapeSqlValue(idModule)}'")
                        + $" ";
            return await UserSpaceDatabaseManager.Instance.Query(query).NoSync();
        }
    }
}
