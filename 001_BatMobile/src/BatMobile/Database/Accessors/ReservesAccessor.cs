/*
 * Looks up reserves and related site data in the user-space database in two steps: an SQL query
 * built as a string returns only row ids, and LazySerialization then loads the objects for those
 * ids. Reserve lookups by plan, bien, zone, section or site all follow the same path. An ids query
 * combines ReserveGdcModel and ReserveOprModel ids, SortReservesIds splits them by their type-name
 * prefix, and each list is bulk-loaded, GDC models first and then OPR models. Every caller value
 * is inlined into a single-quoted SQL literal after passing through EscapeSqlValue. The class
 * keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Comments;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;

namespace BatMobile.Database.Accessors
{
    public static class ReservesAccessor
    {
        #region ReservePagerAccess

        /// <summary>
        /// Doubles each single quote so the value stays inside one quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null value returns null, which C# interpolation and concatenation
        /// turn into an empty string, so the query then compares against ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Keeps the order in which ids arrive within each list. The GDC prefix is tested before
        /// the OPR prefix, and an id matching neither prefix is silently dropped, so it is never
        /// loaded.
        /// </summary>
        private static void SortReservesIds(IEnumerable<string> ids, out List<string> reserveGdcIds, out List<string> reserveOprIds)
        {
            reserveGdcIds = new List<string>();
            reserveOprIds = new List<string>();
            foreach (var id in ids)
                if (id.StartsWith(TypeNameHelper.GetServerTypeName(typeof(ReserveGdcModel))))
                    reserveGdcIds.Add(id);
                else if (id.StartsWith(TypeNameHelper.GetServerTypeName(typeof(ReserveOprModel))))
                    reserveOprIds.Add(id);
        }


        /// <summary>
        /// Produces only the WITH header of a recursive CTE, so the caller must place it at the
        /// very start of the statement and follow it with a SELECT; the trailing space separates
        /// the two. zonesFromSection holds the starting zone plus every zone whose PredecessorId
        /// chain reaches it, at any depth. Using UNION rather than UNION ALL makes SQLite discard
        /// rows it has already produced, which lets the recursion stop even if the predecessor
        /// links form a cycle.
        /// </summary>
        private static string GetRecursiveZoneSelectionQuery(string startingZoneId)
        {
            return $@"WITH RECURSIVE zonesFromSection(id) AS(
                VALUES('{EscapeSqlValue(startingZoneId)}')
                UNION
                SELECT ZoneModel.Id FROM ZoneModel, zonesFromSection
                  WHERE ZoneModel.PredecessorId = zonesFromSection.id
                ) ";
        }

        /// <summary>
        /// Runs the ids query for the plan and module, then materialises the ids as GDC and OPR
        /// models.
        /// </summary>
        public static async Task<IEnumerable<ReserveModelBase>> GetReservesByPlanAndModuleAsync(string idPlan, string idModule)
        {
            SortReservesIds(await GetReservesIdsByPlanAndModuleAsync(idPlan, idModule).NoSync(), out var reserveGdcIds, out var reserveOprIds);

            var res = new List<ReserveModelBase>();
            res.AddRange(await LazySerialization.GetBulkAsync<ReserveGdcModel>(reserveGdcIds).NoSync());
            res.AddRange(await LazySerialization.GetBulkAsync<ReserveOprModel>(reserveOprIds).NoSync());
            return res;
        }

        /// <summary>
        /// The module filter has three cases. With idModule null, both parts below are emitted and
        /// joined by UNION, which also removes duplicate ids. With the GDC module id, only the GDC
        /// part is emitted. With any other id, only the OPR part is emitted, restricted to that
        /// ReserveModuleId.
        /// </summary>
        public static async Task<IEnumerable<string>> GetReservesIdsByPlanAndModuleAsync(string idPlan, string idModule)
        {
            var query = string.Empty;
            // GDC reserves carry no plan column, so they are linked to the plan through the
            // positionnable items placed on it.
            if (idModule == null || idModule.Equals(ReserveModules.GdcModule.Id))
                query += $@"SELECT Id FROM ReserveGdcModel WHERE Id IN (
                              SELECT IdReserve FROM PositionnableItemModel 
                              WHERE IdPlan = '{EscapeSqlValue(idPlan)}') ";
            // Example with idPlan "p" and a non-GDC module "m": the GDC part is skipped, so no
            // UNION is added and the query becomes SELECT Id FROM ReserveOprModel WHERE IdPlan =
            // 'p' AND ReserveModuleId = 'm'.
            if (idModule == null || !idModule.Equals(ReserveModules.GdcModule.Id))
                query += (idModule == null ? "UNION " : string.Empty)
                    + $@" SELECT Id FROM ReserveOprModel WHERE IdPlan = '{EscapeSqlValue(idPlan)}' "
                    + (idModule == null ? string.Empty : $"AND ReserveModuleId = '{EscapeSqlValue(idModule)}'");
            return await UserSpaceDatabaseManager.Instance.Query(query).NoSync();
        }

        public static async Task<IEnumerable<string>> GetReservesIdsByPlanAsync(string idPlan)
        {
            return await GetReservesIdsByPlanAndModuleAsync(idPlan, null).NoSync();
        }

        public static async Task<IEnumerable<ReserveModelBase>> GetReservesByPlanAsync(string idPlan)
        {
            return await GetReservesByPlanAndModuleAsync(idPlan, null).NoSync();
        }

        /// <summary>
        /// Same flow as the plan lookup: the ids query for the bien and module, then a split by
        /// type and bulk loads.
        /// </summary>
        public static async Task<IEnumerable<ReserveModelBase>> GetReservesByBienAndModuleAsync(string idBien, string idModule)
        {
            SortReservesIds(await GetReservesIdsByBienAndModuleAsync(idBien, idModule).NoSync(), out var reserveGdcIds, out var reserveOprIds);

            var res = new List<ReserveModelBase>();
            res.AddRange(await LazySerialization.GetBulkAsync<ReserveGdcModel>(reserveGdcIds).NoSync());
            res.AddRange(await LazySerialization.GetBulkAsync<ReserveOprModel>(reserveOprIds).NoSync());
            return res;
        }

        public static async Task<IEnumerable<ReserveModelBase>> GetReservesByBienAsync(string idBien)
        {
            return await GetReservesByBienAndModuleAsync(idBien, null);
        }

        /// <summary>
        /// Applies the same three-way module filter as the plan lookup.
        /// </summary>
        public static async Task<IEnumerable<string>> GetReservesIdsByBienAndModuleAsync(string idBien, string idModule)
        {
            var query = string.Empty;
            // GDC reserves store their bien directly in IdBien.
            if (idModule == null || idModule.Equals(ReserveModules.GdcModule.Id))
                query += $@"SELECT Id FROM ReserveGdcModel WHERE IdBien = '{EscapeSqlValue(idBien)}'";
            // OPR reserves reach the bien indirectly, through the plans whose PredecessorId is the
            // bien.
            if (idModule == null || !idModule.Equals(ReserveModules.GdcModule.Id))
                query += (idModule == null ? "UNION " : string.Empty)
                    + $@" SELECT Id FROM ReserveOprModel WHERE IdPlan IN(
                                SELECT Id FROM PlanModel WHERE PredecessorId = '{EscapeSqlValue(idBien)}' )"
                    + (idModule == null ? string.Empty : $"AND ReserveModuleId = '{EscapeSqlValue(idModule)}'");
            return await UserSpaceDatabaseManager.Instance.Query(query).NoSync();
        }

        /// <summary>
        /// Collects reserves for a whole zone subtree, not only the zone itself.
        /// </summary>
        public static async Task<IEnumerable<ReserveModelBase>> GetReservesByZoneAndModuleAsync(string idZone, string idModule)
        {
            SortReservesIds(await GetReservesIdsByZoneAndModuleAsync(idZone, idModule).NoSync(), out var reserveGdcIds, out var reserveOprIds);

            var res = new List<ReserveModelBase>();
            res.AddRange(await LazySerialization.GetBulkAsync<ReserveGdcModel>(reserveGdcIds).NoSync());
            res.AddRange(await LazySerialization.GetBulkAsync<ReserveOprModel>(reserveOprIds).NoSync());
            return res;
        }

        public static async Task<IEnumerable<string>> GetReservesIdsByZoneAndModuleAsync(string idZone, string idModule)
        {
            var query = string.Empty;
            // GDC reserves are matched through biens whose direct predecessor is any zone in the
            // subtree.
            if (idModule == null || idModule.Equals(ReserveModules.GdcModule.Id))
                query +=
                    GetRecursiveZoneSelectionQuery(idZone)
                    + @"SELECT Id FROM ReserveGdcModel WHERE IdBien IN(
                                SELECT Id FROM BienModel WHERE PredecessorId IN (
                                    SELECT * FROM zonesFromSection )
                                ) ";
            // When idModule is null, the GDC part above has already opened the statement with the
            // CTE, so only UNION is needed and zonesFromSection stays in scope. When a non-GDC
            // module is given, the GDC part is absent, so the CTE must be emitted here instead.
            // OPR plans match if their predecessor is either a bien under a subtree zone or a
            // subtree zone itself.
            if (idModule == null || !idModule.Equals(ReserveModules.GdcModule.Id))
                query += (idModule == null ? "UNION " : GetRecursiveZoneSelectionQuery(idZone)) + @" SELECT Id FROM ReserveOprModel WHERE IdPlan IN(
                                SELECT Id FROM PlanModel WHERE PredecessorId IN( 
                                    SELECT BienModel.Id FROM BienModel WHERE BienModel.PredecessorId IN(
                                        SELECT * FROM zonesFromSection )
                                    UNION
                                    SELECT * FROM zonesFromSection ) ) "
                + (idModule == null ? string.Empty : $"AND ReserveModuleId = '{EscapeSqlValue(idModule)}'")
                + " ";
            return await UserSpaceDatabaseManager.Instance.Query(query).NoSync();
        }

        /// <summary>
        /// Gets the reserves from a section
        /// </summary>
        /// <param name="sectionId">Id of the section for which we want to fetch the reserves</param>
        /// <param name="moduleId">Id of the module from which fetch the reserves (null to fetch all the reserves)</param>
        /// <returns>Reserves of the section</returns>
        public static async Task<IEnumerable<ReserveModelBase>> GetReservesBySectionAndModuleAsync(string sectionId, string moduleId)
        {
            // The kind of section is read from the id's type-name prefix. An id that starts with
            // neither the zone nor the bien prefix yields an empty list rather than an error.
            if (sectionId.StartsWith(TypeNameHelper.GetServerTypeName(typeof(ZoneModel))))
                return await GetReservesByZoneAndModuleAsync(sectionId, moduleId).NoSync();
            if (sectionId.StartsWith(TypeNameHelper.GetServerTypeName(typeof(BienModel))))
                return await GetReservesByBienAndModuleAsync(sectionId, moduleId).NoSync();
            return new List<ReserveModelBase>();
        }

        public static async Task<IEnumerable<ReserveModelBase>> GetReservesBySectionAsync(string sectionId)
        {
            return await GetReservesBySectionAndModuleAsync(sectionId, null).NoSync();
        }

        /// <summary>
        /// Matches both reserve kinds by IdRoot alone, with no module filter. UNION removes any
        /// duplicate ids before they are sorted and loaded.
        /// </summary>
        public static async Task<IEnumerable<ReserveModelBase>> GetReservesBySiteAsync(string siteId)
        {
            var reservesIds = await UserSpaceDatabaseManager.Instance.Query(
                @"SELECT Id FROM ReserveOprModel WHERE IdRoot = '" + EscapeSqlValue(siteId) + "' UNION " +
                @"SELECT Id FROM ReserveGdcModel WHERE IdRoot = '" + EscapeSqlValue(siteId) + "'").NoSync();

            SortReservesIds(reservesIds, out var reserveGdcIds, out var reserveOprIds);

            var res = new List<ReserveModelBase>();
            res.AddRange(await LazySerialization.GetBulkAsync<ReserveGdcModel>(reserveGdcIds).NoSync());
            res.AddRange(await LazySerialization.GetBulkAsync<ReserveOprModel>(reserveOprIds).NoSync());
            return res;
        }

        /// <summary>
        /// A null or empty moduleId returns OPR reserves from every module. chantier is
        /// dereferenced, so it must not be null.
        /// </summary>
        public static async Task<IEnumerable<ReserveOprModel>> GetReservesOprBySiteAsync(SiteModel chantier, string moduleId = null)
        {
            var query = @"SELECT Id FROM ReserveOprModel WHERE IdRoot = '" + EscapeSqlValue(chantier.Id) + "'";
            if (!String.IsNullOrEmpty(moduleId))
            {
                query += @" AND ReserveModuleId = '" + EscapeSqlValue(moduleId) + "'";
            }
            var reservesIds = await UserSpaceDatabaseManager.Instance.Query(query).NoSync();
            return new List<ReserveOprModel>(await LazySerialization.GetBulkAsync<ReserveOprModel>(reservesIds).NoSync());
        }

        /// <summary>
        /// Returns every GDC reserve whose IdRoot is the site id.
        /// </summary>
        public static async Task<IEnumerable<ReserveGdcModel>> GetReservesGdcBySiteAsync(SiteModel chantier)
        {
            var reservesIds = await UserSpaceDatabaseManager.Instance.Query(
                @"SELECT Id FROM ReserveGdcModel WHERE IdRoot = '" + EscapeSqlValue(chantier.Id) + "'").NoSync();
            return new List<ReserveGdcModel>(await LazySerialization.GetBulkAsync<ReserveGdcModel>(reservesIds).NoSync());
        }

        /// <summary>
        /// Returns every positionnable item whose IdRoot is the site id.
        /// </summary>
        public static async Task<IEnumerable<PositionnableItemModel>> GetPoisBySiteAsync(SiteModel chantier)
        {
            var poiIds = await UserSpaceDatabaseManager.Instance.Query(
                @"SELECT Id FROM PositionnableItemModel WHERE IdRoot = '" + EscapeSqlValue(chantier.Id) + "'").NoSync();
            return await LazySerialization.GetBulkAsync<PositionnableItemModel>(poiIds).NoSync();
        }

        /// <summary>
        /// Takes a raw site id instead of a SiteModel and returns the reserve modules whose IdRoot
        /// matches it.
        /// </summary>
        public static async Task<IEnumerable<ReserveModule>> GetReserveModulesByChantierAsync(string chantierId)
        {
            var modulesIds = await UserSpaceDatabaseManager.Instance.Query(
                @"SELECT Id FROM ReserveModule WHERE IdRoot = '" + EscapeSqlValue(chantierId) + "'").NoSync();
            return await LazySerialization.GetBulkAsync<ReserveModule>(modulesIds).NoSync();
        }

        /// <summary>
        /// Selects positionnable items through their IdBien column rather than IdRoot.
        /// </summary>
        public static async Task<IEnumerable<PositionnableItemModel>> GetPoisByBienAsync(string bienId)
        {
            var poisIds = await UserSpaceDatabaseManager.Instance.Query(
                @"SELECT Id FROM PositionnableItemModel WHERE IdBien = '" + EscapeSqlValue(bienId) + "'").NoSync();
            return await LazySerialization.GetBulkAsync<PositionnableItemModel>(poisIds).NoSync();
        }

        /// <summary>
        /// LIMIT 1 keeps at most one id. When no item references the reserve, FirstOrDefault yields
        /// null, and that null is what gets passed to GetAsync.
        /// </summary>
        public static async Task<PositionnableItemModel> GetPoiByReserveAsync(string reserveId)
        {
            var poiIds = await UserSpaceDatabaseManager.Instance.Query(
                @"SELECT Id FROM PositionnableItemModel WHERE IdReserve = '" + EscapeSqlValue(reserveId) + "' LIMIT 1").NoSync();
            return await LazySerialization.GetAsync<PositionnableItemModel>(poiIds.ToList().FirstOrDefault()).NoSync();
        }

        /// <summary>
        /// Same as GetPoiByReserveAsync, with the match further restricted to one plan.
        /// </summary>
        public static async Task<PositionnableItemModel> GetPoiByReserveAndPlanAsync(string reserveId, string planId)
        {
            var poiIds = await UserSpaceDatabaseManager.Instance.Query(
                $"SELECT Id FROM PositionnableItemModel WHERE IdReserve = '{EscapeSqlValue(reserveId)}' AND IdPlan = '{EscapeSqlValue(planId)}' LIMIT 1").NoSync();
            return await LazySerialization.GetAsync<PositionnableItemModel>(poiIds.ToList().FirstOrDefault()).NoSync();
        }

        /// <summary>
        /// Returns every positionnable item for the reserve except the rows whose ActionFlag equals
        /// 2.
        /// </summary>
        public static async Task<IEnumerable<PositionnableItemModel>> GetValidPoisByReserveAsync(string reserveId)
        {
            var poiIds = await UserSpaceDatabaseManager.Instance.Query(
                @"SELECT Id FROM PositionnableItemModel WHERE IdReserve = '" + EscapeSqlValue(reserveId) + "' AND ActionFlag != 2").NoSync();
            return await LazySerialization.GetBulkAsync<PositionnableItemModel>(poiIds).NoSync();
        }

        /// <summary>
        /// Returns the reserve comments whose IdRoot is the site id.
        /// </summary>
        public static async Task<IEnumerable<ReserveComments>> GetCommentsBySiteAsync(SiteModel chantier)
        {
            var commentsIds = await UserSpaceDatabaseManager.Instance.Query(
                @"SELECT Id FROM ReserveComments WHERE IdRoot = '" + EscapeSqlValue(chantier.Id) + "'");
            return await LazySerialization.GetBulkAsync<ReserveComments>(commentsIds);
        }

        /// <summary>
        /// Returns the appointments whose IdRoot is the site id.
        /// </summary>
        public static async Task<IEnumerable<Appointments>> GetAppointmentsBySiteAsync(SiteModel chantier)
        {
            var appointmentsIds = await UserSpaceDatabaseManager.Instance.Query(
                @"SELECT Id FROM Appointments WHERE IdRoot = '" + EscapeSqlValue(chantier.Id) + "'");
            return await LazySerialization.GetBulkAsync<Appointments>(appointmentsIds);
        }

        /// <summary>
        /// The ids come from SitesAccessor, queried by type name and Id column, rather than from
        /// SQL built in this class.
        /// </summary>
        public static async Task<IEnumerable<ClientReserve>> GetClientReservesBySiteAsync(SiteModel chantier)
        {
            var clientReservesIds = await SitesAccessor.GetSpecificSiteDataFromTypeAsync(chantier.Id, "ClientReserve", "Id").NoSync();
            return await LazySerialization.GetBulkAsync<ClientReserve>(clientReservesIds).NoSync();
        }

        /// <summary>
        /// Uses the same SitesAccessor lookup as client reserves, with the SubcontractorReserve
        /// type name.
        /// </summary>
        public static async Task<IEnumerable<SubcontractorReserve>> GetSubcontractorReservesBySiteAsync(SiteModel chantier)
        {
            var subcontractorReservesIds = await SitesAccessor.GetSpecificSiteDataFromTypeAsync(chantier.Id, "SubcontractorReserve", "Id").NoSync();
            return await LazySerialization.GetBulkAsync<SubcontractorReserve>(subcontractorReservesIds).NoSync();
        }

        #endregion
    }
}
