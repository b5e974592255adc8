/*
 * Builds SQLite query text over the OPR and GDC defect tables and runs it through
 * UserSpaceDatabaseManager to feed dashboard counts, late-defect lists and filter option lists.
 * Rights, module and user filters are held as static SQL fragments that callers set, either
 * through the two Set methods or by direct assignment, and that ResetFilters clears. The dashboard
 * queries append these fragments after a shared base select that ends in a WHERE clause, so each
 * fragment must be empty or start with AND, and must be set before querying. The filter-list
 * methods instead take explicit reserve ids and escape them by doubling single quotes.
 */
using BatMobile.Modules;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Serialization;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Site.Infos;
using BatMobile.Skeleton;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Database.Accessors
{
    public static class DashboardAccessor
    {
        /// <summary>
        /// Compared with the date read from ModuleHistoryBlob; a match makes the creation module
        /// count as unknown, both in the base query and in GetCreationModuleNames.
        /// </summary>
        private static readonly string _noDateString = "0002-02-02T00:00:00Z";
        /// <summary>
        /// Used as the CreationModule value, and the filter Value, for unknown and deleted modules,
        /// so the filter lists and the base query produce the same strings.
        /// </summary>
        private static readonly string _unknwonModuleValue = "unknown";
        private static readonly string _deletedModuleValue = "deleted";

        /// <summary>
        /// Appended after the base query's WHERE clause; a null value interpolates as an empty
        /// string, so no restriction is added.
        /// </summary>
        public static string OprRightsFilter { get; set; }
        public static string GdcRightsFilter { get; set; }

        public static string OprModuleFilter { get; set; }
        public static string GdcModuleFilter { get; set; }

        /// <summary>
        /// Filters is appended by the per-group counts, and FiltersNoState by the state repartition
        /// and late-defect queries.
        /// </summary>
        public static string Filters { get; set; }
        public static string FiltersNoState { get; set; }

        /// <summary>
        /// Column aliases are taken from the SiteInfosModel property names, so the result column
        /// names match those members.
        /// </summary>
        public static string ClientTag => nameof(SiteInfosModel.Client);
        public static string AgencyTag => nameof(SiteInfosModel.Agency);

        /// <summary>
        /// Throws KeyNotFoundException if the dictionary has no GDC key; an empty list produces "IN
        /// ()".
        /// </summary>
        public static void SetGdcRightsFilter(Dictionary<ApplicationModule, List<string>> modulesRightsDict)
        {
            string sql = "AND IdRoot IN (";
            // The skip flag leaves out the comma before the first id, e.g. ["a","b"] gives "AND
            // IdRoot IN ( 'a', 'b') ".
            bool skip = true;
            foreach (string id in modulesRightsDict[ApplicationModule.GDC])
            {
                sql += (skip) ? string.Empty : ",";
                // Doubling single quotes lets each id sit inside a SQL string literal; a null id
                // becomes ''.
                sql += $" '{id?.Replace("'", "''")}'";
                skip = false;
            }
            sql += ") ";

            GdcRightsFilter = sql;
        }

        /// <summary>
        /// Sites granted through OPR show only defects outside the OBVOBEX module. Sites granted
        /// through OBVOBEX show only OBVOBEX module defects. Both the OPR and OBVOBEX keys must exist.
        /// </summary>
        public static void SetOprRightsFilter(Dictionary<ApplicationModule, List<string>> modulesRightsDict)
        {
            string sql = "AND ((IdRoot IN (";
            bool skip = true;
            foreach (string id in modulesRightsDict[ApplicationModule.OPR])
            {
                sql += (skip) ? string.Empty : ",";
                sql += $" '{id?.Replace("'", "''")}'";
                skip = false;
            }
            sql += ") AND ReserveModuleId != 'ReserveModule_OBVOBEX') OR (IdRoot IN (";
            // The OBVOBEX id list starts a fresh comma sequence, so skip is reset.
            skip = true;
            foreach (string id in modulesRightsDict[ApplicationModule.OBVOBEX])
            {
                sql += (skip) ? string.Empty : ",";
                sql += $" '{id?.Replace("'", "''")}'";
                skip = false;
            }
            sql += ") AND ReserveModuleId = 'ReserveModule_OBVOBEX')) ";

            OprRightsFilter = sql;
        }

        /// <summary>
        /// Template with {0} as the table name and {1} as the IdBien expression; the doubled braces
        /// survive interpolation for string.Format. The issuer is the text after the first "User":"
        /// in StateHistoryBlob, up to the next quote: for …"User":"jdoe",… SUBSTR from the match
        /// plus 8 gives jdoe",…, the quote sits at 5, and SQLite SUBSTR(x,0,5) returns the 4
        /// characters jdoe. CreationModule reads "NewModuleId":" (15 chars) and "Date":" the same
        /// way. RealState is 1 when the PreviousReserveId parent has state 3 or 4, and otherwise
        /// the row's own State.
        /// </summary>
        private static readonly string globalSelectQuery = $"SELECT Id, EntrepriseId, DateButoir, LotId, IdRoot as SiteId, {{1}}, " +
            $"(SELECT Client FROM SiteInfosModel WHERE SiteInfosModel.IdRoot = initRes.IdRoot) as {ClientTag}, " +
            $"(SELECT Agency FROM SiteInfosModel WHERE SiteInfosModel.IdRoot = initRes.IdRoot) as {AgencyTag}, " +
            $"(SELECT SUBSTR(fromUserBlob, 0, endUserPos) FROM(" +
                $"SELECT INSTR(fromUserBlob, '\"') AS endUserPos, fromUserBlob FROM(" +
                    $"SELECT SUBSTR(histoBlob, startUserPos + 8) AS fromUserBlob FROM(" +
                        $"SELECT StateHistoryBlob AS histoBlob, INSTR(StateHistoryBlob, '\"User\":\"') AS startUserPos FROM {{0}} sub Where sub.Id = initRes.Id" +
                    $") " +
                $") " +
            $")) as IssuerName, " +
            $"(SELECT CASE " +
                $"WHEN date = '{_noDateString}' THEN '{_unknwonModuleValue}' " +
                $"WHEN moduleId = '{ReserveModules.ObvobexModule.Id}' OR moduleId = '{ReserveModules.OprModule.Id}' OR moduleId = '{ReserveModules.GdcModule.Id}' THEN moduleId " +
                $"WHEN(SELECT Id From ReserveModule WHERE Id = moduleId) IS NULL THEN '{_deletedModuleValue}' " +
                $"ELSE moduleId " +
            $"END CreationModule FROM(" +
                $"SELECT SUBSTR(fromModuleBlob, 0, endModulePos) AS moduleId, SUBSTR(fromDateBlob, 0, endDatePos) AS date FROM(" +
                    $"SELECT INSTR(fromModuleBlob, '\"') AS endModulePos, fromModuleBlob, INSTR(fromDateBlob, '\"') AS endDatePos, fromDateBlob FROM(" +
                        $"SELECT SUBSTR(histoBlob, startModulePos + 15) AS fromModuleBlob, SUBSTR(histoBlob, startDatePos + 8) AS fromDateBlob FROM(" +
                            $"SELECT ModuleHistoryBlob AS histoBlob, INSTR(ModuleHistoryBlob, '\"NewModuleId\":\"') AS startModulePos, INSTR(ModuleHistoryBlob, '\"Date\":\"') AS startDatePos FROM {{0}} sub Where sub.Id = initRes.Id" +
                        $") " +
                    $") " +
                $")) " +
            $") as CreationModule, " +
            $"CASE (SELECT parent.State FROM {{0}} parent WHERE parent.Id = initRes.PreviousReserveId) WHEN 4 THEN 1 WHEN 3 THEN 1 ELSE State END RealState " +
            $"FROM {{0}} initRes WHERE ActionFlag != 2 ";

        /// <summary>
        /// GDC rows read IdBien straight from their own column.
        /// </summary>
        private static readonly string FromGdcQuery = string.Format(globalSelectQuery, "ReserveGdcModel", $"IdBien as IdBien");

        /// <summary>
        /// For OPR rows, IdBien is the plan's predecessor only when that id contains "BienModel",
        /// and NULL otherwise. The appended AND relies on the trailing space after "ActionFlag !=
        /// 2". It keeps only OPR and OBVOBEX rows and rows whose module still exists in ReserveModule.
        /// </summary>
        private static readonly string FromOprQuery = string.Format(globalSelectQuery, "ReserveOprModel",
            $"(SELECT PredecessorId FROM PlanModel WHERE PlanModel.Id = initRes.IdPlan AND PredecessorId LIKE '%BienModel%') as IdBien")
            + "AND (ReserveModuleId = 'ReserveModule_OPR' OR ReserveModuleId = 'ReserveModule_OBVOBEX' OR " 
            + $"(SELECT Id FROM ReserveModule WHERE Id = initRes.ReserveModuleId) IS NOT NULL)";

        /// <summary>
        /// Each table is counted per RealState, then the outer SUM merges equal states, e.g. GDC
        /// state 1 ×3 plus OPR state 1 ×2 gives one row, State 1 with Count 5.
        /// </summary>
        public async static Task<IEnumerable<DefectsRepartitionItem>> GetDefectsStatesCounts()
        {
            IEnumerable<DefectsRepartitionItem> items = await UserSpaceDatabaseManager.Instance.QueryNonTable<DefectsRepartitionItem>(
                $"SELECT State, SUM(Count) as Count FROM (" +
                $"SELECT COUNT(Id) as Count, RealState as State FROM ({FromGdcQuery} {GdcRightsFilter} {GdcModuleFilter} {FiltersNoState}) GROUP BY State " +
                $"UNION ALL " +
                $"SELECT COUNT(Id) as Count, RealState as State FROM ({FromOprQuery} {OprRightsFilter} {OprModuleFilter} {FiltersNoState}) GROUP BY State) GROUP BY State").NoSync();

            return items;
        }

        /// <summary>
        /// Returns a parenthesised subquery to place after FROM; unlike most methods here, it takes
        /// the filter fragments as arguments instead of reading the static properties.
        /// </summary>
        public static string GetAllDefectsQuery(ReserveType type, string rightsFilter, string moduleFilter)
        {
            string from = type == ReserveType.GDC ? FromGdcQuery : FromOprQuery;

            return $"({from} {rightsFilter} {moduleFilter})";
        }

        /// <summary>
        /// Applies the rights and module filters but not Filters or FiltersNoState; UNION ALL keeps
        /// ids that appear in both tables.
        /// </summary>
        public async static Task<IEnumerable<string>> GetDefectIdsAsync()
        {
            IEnumerable<string> ids = await UserSpaceDatabaseManager.Instance.Query("SELECT Id FROM " 
                + GetAllDefectsQuery(ReserveType.GDC, GdcRightsFilter, GdcModuleFilter) 
                + " UNION ALL SELECT Id FROM " 
                + GetAllDefectsQuery(ReserveType.OPR, OprRightsFilter, OprModuleFilter)
            );

            return ids;
        }

        public async static Task<string> GetLateDefectsCounts()
        {
            // The count comes from materialising every late id, not from a SQL COUNT.
            IEnumerable<string> ids = await GetLateDefectsIds().NoSync();

            return ids.Count().ToString();
        }

        public async static Task<IEnumerable<string>> GetLateDefectsIds()
        {
            // Tests the raw State, not RealState, and needs DateButoirMode 0; DateButoir is
            // compared as ticks against today's local midnight expressed in UTC.
            string dateFilter = $"AND DateButoirMode = 0 AND (State != 3 AND State != 4) " +
                $"AND DateButoir < {DateTools.LocalTodayAtMidnightUtc().Ticks}";

            // Each side carries DateButoir only so the combined rows can be sorted by deadline
            // before the outer select keeps just Id.
            IEnumerable<string> ids = await UserSpaceDatabaseManager.Instance.Query(
                $"SELECT Id FROM (SELECT Id, DateButoir FROM ({FromOprQuery} {OprRightsFilter} {OprModuleFilter} {FiltersNoState} {dateFilter}) UNION ALL " +
                $"SELECT Id, DateButoir FROM ({FromGdcQuery} {GdcRightsFilter} {GdcModuleFilter} {FiltersNoState} {dateFilter})" +
                $"ORDER BY DateButoir)").NoSync();

            return ids;
        }

        /// <summary>
        /// selectLabelQuery is a correlated subquery that turns idField into display text. Rows are
        /// regrouped by Label and State, so different ids sharing a label merge into one row.
        /// ItemOrder maps state -1 to 5, placing it after states 0 to 4, and labels sort
        /// case-insensitively.
        /// </summary>
        private static string GetCountsQuery(string selectLabelQuery, string idField)
        {
            return $"SELECT ({selectLabelQuery}) as Label, {idField} as Id, State, SUM(Count) as Count, (SELECT CASE WHEN State = -1 then 5 else State end) as ItemOrder FROM (" +
                $"SELECT {idField}, RealState as State, COUNT(Id) as Count FROM " +
                $"({FromGdcQuery} {GdcRightsFilter} {GdcModuleFilter} {Filters}) GROUP BY {idField}, State " +
                $"UNION ALL " +
                $"SELECT {idField}, RealState as State, COUNT(Id) as Count FROM " +
                $"({FromOprQuery} {OprRightsFilter} {OprModuleFilter} {Filters}) GROUP BY {idField}, State) " +
                $"GROUP BY Label, State ORDER BY Label COLLATE NOCASE, ItemOrder";
        }

        public async static Task<IEnumerable<DefectsCountsItem>> GetCountsByOrganisation()
        {
            // Label is the organisation's Nom.
            string query = GetCountsQuery("SELECT Nom FROM EntrepriseModel WHERE Id = EntrepriseId", "EntrepriseId");

            IEnumerable<DefectsCountsItem> items = await UserSpaceDatabaseManager.Instance.QueryNonTable<DefectsCountsItem>(query).NoSync();

            return items;
        }

        public async static Task<IEnumerable<DefectsCountsItem>> GetCountsByBien()
        {
            // Label is the BienModel Label; OPR rows whose plan predecessor is not a bien have a
            // NULL IdBien.
            string query = GetCountsQuery("SELECT Label FROM BienModel WHERE Id = IdBien", "IdBien");

            IEnumerable<DefectsCountsItem> items = await UserSpaceDatabaseManager.Instance.QueryNonTable<DefectsCountsItem>(query).NoSync();

            return items;
        }

        public async static Task<IEnumerable<DefectsCountsItem>> GetCountsBySite()
        {
            // Label is the site's Name from SiteInfosModel.
            string query = GetCountsQuery("SELECT Name FROM SiteInfosModel WHERE IdRoot = SiteId", "SiteId");

            IEnumerable<DefectsCountsItem> items = await UserSpaceDatabaseManager.Instance.QueryNonTable<DefectsCountsItem>(query).NoSync();

            return items;
        }

        public async static Task<IEnumerable<DefectsCountsItem>> GetCountsByTrade()
        {
            // Label joins lot number and name with a space, e.g. Num 3 and Nom Plumbing give "3
            // Plumbing".
            string query = GetCountsQuery("SELECT Num || ' ' || Nom FROM LotChantierModel WHERE Id = LotId", "LotId");

            IEnumerable<DefectsCountsItem> items = await UserSpaceDatabaseManager.Instance.QueryNonTable<DefectsCountsItem>(query).NoSync();

            return items;
        }

        /// <summary>
        /// Reads FormValuesBlob from both tables; UNION drops identical blob strings, and blobs
        /// that deserialize to null are skipped.
        /// </summary>
        public async static Task<IEnumerable<Dictionary<string, object>>> GetFormValues(IEnumerable<string> reserveIds)
        {
            var blobValues = await UserSpaceDatabaseManager.Instance.Query(GetReservesSelectionByIds("FormValuesBlob", reserveIds, ReserveTypeWish.ALL));

            ISerializer serializer = SerializerProvider.GetSerializer();

            List<Dictionary<string, object>> dicts = new List<Dictionary<string, object>>();

            foreach (var value in blobValues)
            {
                Dictionary<string, object> deserializedValue = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, object>>(value, null).NoSync();
                if (deserializedValue != null)
                {
                    dicts.Add(deserializedValue);
                }
            }

            return dicts;
        }

        /// <summary>
        /// A null siteId returns an empty string, so nothing is restricted; otherwise Id must be
        /// one of the columnName values that either table holds for that site.
        /// </summary>
        private static string BuildWhereClause(string columnName, string siteId)
        {
            string escapedSiteId = siteId?.Replace("'", "''");
            return siteId != null
                ? $"WHERE Id IN ( SELECT DISTINCT * FROM ( SELECT DISTINCT {columnName} FROM ReserveOprModel WHERE IdRoot = '{escapedSiteId}' UNION ALL SELECT DISTINCT {columnName} FROM ReserveGdcModel WHERE IdRoot = '{escapedSiteId}'))"
                : string.Empty;
        }

        /// <summary>
        /// ALL joins an OPR select and a GDC select with UNION, which also drops duplicate rows;
        /// OPR or GDC alone gives a single select, whose WHERE a caller can extend by appending "
        /// AND …". Ids are quoted and escaped once through ToList; an empty id list gives "IN ()".
        /// </summary>
        private static string GetReservesSelectionByIds(string columnName, IEnumerable<string> reserveIds, ReserveTypeWish typeWish = ReserveTypeWish.ALL)
        {
            IEnumerable<string> ids = reserveIds.Select(id => $"'{id?.Replace("'", "''")}'").ToList();

            string whereClause = string.Empty;
            
            if (typeWish != ReserveTypeWish.GDC)
            {
                whereClause += $"SELECT {columnName} FROM ReserveOprModel WHERE Id IN ({string.Join<string>(",", ids)}) ";
            }

            if (typeWish == ReserveTypeWish.ALL)
            {
                whereClause += "UNION ";
            }

            if (typeWish != ReserveTypeWish.OPR)
            {
                whereClause += $"SELECT {columnName} FROM ReserveGdcModel WHERE Id IN ({string.Join<string>(",", ids)}) ";
            }

            return whereClause;
        }

        /// <summary>
        /// After this, every dashboard query runs without rights, module or user restrictions.
        /// </summary>
        public static void ResetFilters()
        {
            OprModuleFilter = string.Empty;
            GdcModuleFilter = string.Empty;

            OprRightsFilter = string.Empty;
            GdcRightsFilter = string.Empty;

            Filters = string.Empty;
            FiltersNoState = string.Empty;
        }

        public static string GetStandardFieldValueQuery(string columnName, IEnumerable<string> reserveIds, ReserveTypeWish typeWish = ReserveTypeWish.ALL)
        {
            // The CASE turns empty strings into NULL, so blank and missing values collapse into
            // one distinct entry.
            return $"SELECT DISTINCT CASE {columnName} WHEN '' THEN NULL ELSE {columnName} END ColumnValue FROM ({GetReservesSelectionByIds(columnName, reserveIds, typeWish)})";
        }

        public static async Task<IEnumerable<FilterItem>> GetStandardFieldValues(string columnName, IEnumerable<string> reserveIds)
        {
            return await UserSpaceDatabaseManager.Instance.QueryNonTable<FilterItem>($"SELECT ColumnValue as Label, ColumnValue as Value FROM ({GetStandardFieldValueQuery(columnName, reserveIds, ReserveTypeWish.ALL)}) ORDER BY Label COLLATE NOCASE");
        }

        public static async Task<IEnumerable<FilterItem>> GetOrganisationsNames(IEnumerable<string> reserveIds)
        {
            string orgaIdsQuery = GetStandardFieldValueQuery("EntrepriseId", reserveIds);
            // First step: the distinct organisation ids of the given reserves; a NULL entry marks
            // reserves without one.
            List<string> entrepriseIds = (await UserSpaceDatabaseManager.Instance.Query(orgaIdsQuery)).ToList();

            string query = $"SELECT Nom as Label, Id as Value FROM EntrepriseModel WHERE Id IN ({string.Join(",", entrepriseIds.Select(e => "'" + e?.Replace("'", "''") + "'").ToList())}) ORDER By Nom COLLATE NOCASE";

            List<FilterItem> names = (await UserSpaceDatabaseManager.Instance.QueryNonTable<FilterItem>(query)).ToList();

            if (entrepriseIds.Any(id => string.IsNullOrEmpty(id)))
            {
                // The "no value" entry goes at the top with a null Value; DistinctBy then keeps
                // only the first item for each label.
                names.Insert(0, new FilterItem { Label = Wording.Business.noValue, Value = null });
            }

            return names.DistinctBy(f => f.Label).ToList();
        }

        public static async Task<IEnumerable<FilterItem>> GetBiensFilters(IEnumerable<string> reserveIds)
        {
            // GDC reserves give IdBien directly, while OPR reserves go through their plan's
            // PredecessorId.
            string gdcQuery = GetReservesSelectionByIds("IdBien", reserveIds, ReserveTypeWish.GDC);

            string oprPlanQuery = GetReservesSelectionByIds("IdPlan", reserveIds, ReserveTypeWish.OPR);
            string oprQuery = $"SELECT PredecessorId as IdBien FROM PlanModel WHERE Id IN ({oprPlanQuery}) ";

            string bienIdsQuery = $"SELECT DISTINCT IdBien FROM ( {gdcQuery} UNION ALL {oprQuery} ) ";
            string query = $"SELECT Id as Value, Label as Label FROM BienModel WHERE Id IN ({bienIdsQuery}) ";
            List<FilterItem> filters = (await UserSpaceDatabaseManager.Instance.QueryNonTable<FilterItem>(query)).ToList();

            // Any id not containing "BienModel", including non-bien plan predecessors, adds the
            // "hors bien" entry; NULL ids fail NOT LIKE and are not counted.
            string hasHorsBienQuery = $"SELECT COUNT(*) > 0 FROM ({gdcQuery} UNION ALL {oprQuery}) WHERE IdBien NOT LIKE '%BienModel%' ";
            // COUNT always returns one row, so First() is safe here and yields "1" or "0".
            bool hasHorsBien = (await UserSpaceDatabaseManager.Instance.Query(hasHorsBienQuery)).First() == "1";
            if (hasHorsBien)
            {
                // Au début de liste car généralement après il y a un séparateur
                filters.Insert(0, new FilterItem { Label = Wording.Business.horsBien, Value = null });
            }

            return filters;
        }

        public static async Task<IEnumerable<FilterItem>> GetTradesNames(IEnumerable<string> reserveIds)
        {
            string lotIdsQuery = GetStandardFieldValueQuery("LotId", reserveIds);
            List<string> lotIds = (await UserSpaceDatabaseManager.Instance.Query(lotIdsQuery)).ToList();

            // Lots sort by Num read as an integer, then by name case-insensitively.
            string query = $"SELECT (Num || ' ' || Nom) as Label, Id as Value From LotChantierModel WHERE Id IN ({string.Join(",", lotIds.Select(l => "'" + l?.Replace("'", "''") + "'").ToList())}) ORDER By CAST(Num as INTEGER), Nom COLLATE NOCASE";

            List<FilterItem> names = (await UserSpaceDatabaseManager.Instance.QueryNonTable<FilterItem>(query)).ToList();

            if (lotIds.Any(id => string.IsNullOrEmpty(id)))
            {
                names.Insert(0, new FilterItem { Label = Wording.Business.noValue, Value = null });
            }

            return names.DistinctBy(f => f.Label).ToList();
        }

        public static async Task<IEnumerable<FilterItem>> GetIssuersNames(IEnumerable<string> reserveIds)
        {
            // The appended AND extends the single-table selection's WHERE clause, so reserves
            // without a state history are skipped.
            string selectQueryOPR = GetReservesSelectionByIds("StateHistoryBlob AS histoBlob, INSTR(StateHistoryBlob, '\"User\":\"') AS startUserPos", reserveIds, ReserveTypeWish.OPR) + " AND StateHistoryBlob IS NOT NULL";
            string selectQueryGDC = GetReservesSelectionByIds("StateHistoryBlob AS histoBlob, INSTR(StateHistoryBlob, '\"User\":\"') AS startUserPos", reserveIds, ReserveTypeWish.GDC) + " AND StateHistoryBlob IS NOT NULL";

            string selectQuery = $"{selectQueryOPR} UNION {selectQueryGDC}";

            string issuersNamesQuery = $@"SELECT DISTINCT SUBSTR(fromUserBlob, 0, endUserPos) AS userLabel FROM(SELECT INSTR(fromUserBlob, '""') AS endUserPos, fromUserBlob FROM(SELECT SUBSTR(histoBlob, startUserPos + 8) AS fromUserBlob FROM( {selectQuery} ))) ORDER BY userLabel";
            // Label is the user's first and last name when a User row with id 'org.couchdb.user:'
            // plus the name exists, and the raw name otherwise; Value is always the raw name.
            string issuersFiltersQuery = $@"SELECT  CASE WHEN(SELECT Id From User WHERE Id = ('org.couchdb.user:' || userLabel)) IS NULL THEN userLabel ELSE(SELECT(SELECT FirstName || ' ' || LastName FROM User WHERE Id = ('org.couchdb.user:' || userLabel) )) END Label, userLabel as Value FROM ({issuersNamesQuery})";

            List<FilterItem> issuersFilters = (await UserSpaceDatabaseManager.Instance.QueryNonTable<FilterItem>(issuersFiltersQuery)).ToList();

            return issuersFilters;
        }

        public static async Task<IEnumerable<FilterItem>> GetCreationModuleNames(IEnumerable<string> reserveIds)
        {
            string selectQueryOPR = GetReservesSelectionByIds("ModuleHistoryBlob AS histoBlob, INSTR(ModuleHistoryBlob, '\"NewModuleId\":\"') AS startModulePos, INSTR(ModuleHistoryBlob, '\"Date\":\"') AS startDatePos", reserveIds, ReserveTypeWish.OPR) + " AND ModuleHistoryBlob IS NOT NULL";
            string selectQueryGDC = GetReservesSelectionByIds("ModuleHistoryBlob AS histoBlob, INSTR(ModuleHistoryBlob, '\"NewModuleId\":\"') AS startModulePos, INSTR(ModuleHistoryBlob, '\"Date\":\"') AS startDatePos", reserveIds, ReserveTypeWish.GDC) + " AND ModuleHistoryBlob IS NOT NULL";

            string selectQuery = $"{selectQueryOPR} UNION {selectQueryGDC}";

            string issuersNamesQuery = $@"SELECT SUBSTR(fromModuleBlob, 0, endModulePos) AS moduleId, SUBSTR(fromDateBlob, 0, endDatePos) AS date FROM(SELECT INSTR(fromModuleBlob, '""') AS endModulePos, fromModuleBlob, INSTR(fromDateBlob, '""') AS endDatePos, fromDateBlob FROM(SELECT SUBSTR(histoBlob, startModulePos + 15) AS fromModuleBlob, SUBSTR(histoBlob, startDatePos + 8) AS fromDateBlob FROM( {selectQuery} ))) ";

            // Value repeats the base query's CreationModule CASE, so a chosen value matches that
            // column; Label maps the same cases to display names. Only the unknown-module wording
            // has its quotes escaped.
            string issuersFiltersQuery = "SELECT DISTINCT CASE "
                + $"WHEN date = '{_noDateString}' THEN '{Wording.Business.unknownCreationModule.Replace("'", "''")}' "
                + $"WHEN moduleId = '{ReserveModules.ObvobexModule.Id}' THEN '{ReserveModules.ObvobexModule.GetName()}' "
                + $"WHEN moduleId = '{ReserveModules.OprModule.Id}' THEN '{ReserveModules.OprModule.GetName()}' "
                + $"WHEN moduleId = '{ReserveModules.GdcModule.Id}' THEN '{ReserveModules.GdcModule.GetName()}' "
                + $"WHEN(SELECT Id From ReserveModule WHERE Id = moduleId) IS NULL THEN '{Wording.Business.deletedModules}' "
                + $"ELSE(SELECT Name FROM ReserveModule WHERE Id = moduleId) "
                + "END Label, "
                + "CASE "
                + $"WHEN date = '{_noDateString}' THEN '{_unknwonModuleValue}' "
                + $"WHEN moduleId = '{ReserveModules.ObvobexModule.Id}' OR moduleId = '{ReserveModules.OprModule.Id}' OR moduleId = '{ReserveModules.GdcModule.Id}' THEN moduleId "
                + $"WHEN(SELECT Id From ReserveModule WHERE Id = moduleId) IS NULL THEN '{_deletedModuleValue}' "
                + $"ELSE moduleId "
                + $"END Value FROM ({issuersNamesQuery})";

            List<FilterItem> creationModulesFilters = (await UserSpaceDatabaseManager.Instance.QueryNonTable<FilterItem>(issuersFiltersQuery)).ToList();

            // Sorted in memory by Label with the default string comparer.
            return creationModulesFilters.OrderBy(item => item.Label).ToList();
        }
    }
}
