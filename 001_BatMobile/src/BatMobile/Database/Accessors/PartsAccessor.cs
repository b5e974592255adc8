/*
 * Loads the site hierarchy's parts (zones, biens and plans) from the user-space database. Each
 * public method first runs a SQL query that returns only the Ids of the matching rows. It then
 * splits those Ids by type prefix in SortPartsIds and bulk-loads each group through
 * LazySerialization, so the result lists zones first, then biens, then plans. The predecessor
 * helpers instead walk PredecessorId links upward, one query per level.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Save;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Utils;

namespace BatMobile.Database.Accessors
{
    public static class PartsAccessor
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, as in "a'b"
        /// becoming "a''b". A null value stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// For performances reasons, we return Ids of PART (Plan, Bien, Zone) instead of SectionType #BUG 72 - loading very slow
        /// </summary>
        private static void SortPartsIds(IEnumerable<string> ids, out List<string> zoneIds , out List<string> bienIds , out List<string> planIds )
        {
            // Each list starts empty, so an empty input gives three empty lists.
            zoneIds = new List<string>();
            bienIds = new List<string>();
            planIds = new List<string>();

            foreach (var id in ids)
            {
                // The prefixes are checked in the order zone, bien, plan, and the first match
                // wins. An Id that matches none of them is dropped.
                if (id.StartsWith(TypeNameHelper.GetServerTypeName(typeof(ZoneModel))))
                {
                    zoneIds.Add(id);
                }
                else if (id.StartsWith(TypeNameHelper.GetServerTypeName(typeof(BienModel))))
                {
                    bienIds.Add(id);
                }
                else if (id.StartsWith(TypeNameHelper.GetServerTypeName(typeof(PlanModel))))
                {
                    planIds.Add(id);
                }
            }
        }

        public static async Task<IEnumerable<PartBaseModel>> GetPartsBySiteAsync(string siteId)
        {
            // The recursive CTE starts from the site's RootZoneId and keeps adding zones whose
            // PredecessorId is already in the set, which gathers the whole zone subtree. It then
            // adds biens whose parent is one of those zones, and plans whose parent is such a bien
            // or one of the zones themselves. Plans under any deeper parent are not reached.
            var ids = await UserSpaceDatabaseManager.Instance.Query($@"
WITH RECURSIVE
  zonesFromSection(id) AS (
    SELECT RootZoneId From SiteModel WHERE Id = '{EscapeSql(siteId)}'
    UNION
    SELECT ZoneModel.Id FROM ZoneModel, zonesFromSection WHERE ZoneModel.PredecessorId = zonesFromSection.id
  )
  SELECT PlanModel.Id FROM PlanModel WHERE PlanModel.PredecessorId IN (SELECT BienModel.Id FROM BienModel WHERE BienModel.PredecessorId IN (SELECT * FROM zonesFromSection ) UNION SELECT ZoneModel.Id FROM ZoneModel WHERE ZoneModel.Id IN (SELECT * FROM zonesFromSection ) )
  UNION
  SELECT BienModel.Id FROM BienModel WHERE BienModel.PredecessorId IN (SELECT * FROM zonesFromSection )
  UNION
  SELECT * FROM zonesFromSection
").NoSync();

            var parts = new List<PartBaseModel>();

            SortPartsIds(ids, out var zoneIds, out var bienIds, out var planIds);

            parts.AddRange(await LazySerialization.GetBulkAsync<ZoneModel>(zoneIds).NoSync());
            parts.AddRange(await LazySerialization.GetBulkAsync<BienModel>(bienIds).NoSync());
            parts.AddRange(await LazySerialization.GetBulkAsync<PlanModel>(planIds).NoSync());

            return parts;
        }

        public static async Task<IEnumerable<PartBaseModel>> GetPartsBySectionAsync(string sectionId)
        {
            // Only direct children of the section are returned, with no recursion into
            // grandchildren.
            var ids = await UserSpaceDatabaseManager.Instance.Query($@"
SELECT Id FROM ZoneModel WHERE PredecessorId = '{EscapeSql(sectionId)}'
UNION
SELECT Id FROM BienModel WHERE PredecessorId = '{EscapeSql(sectionId)}'
UNION
SELECT Id FROM PlanModel WHERE PredecessorId = '{EscapeSql(sectionId)}'
").NoSync();

            var parts = new List<PartBaseModel>();

            SortPartsIds(ids, out var zoneIds, out var bienIds, out var planIds);

            parts.AddRange(await LazySerialization.GetBulkAsync<ZoneModel>(zoneIds).NoSync());
            parts.AddRange(await LazySerialization.GetBulkAsync<BienModel>(bienIds).NoSync());
            parts.AddRange(await LazySerialization.GetBulkAsync<PlanModel>(planIds).NoSync());

            return parts;
        }

        public static async Task<IEnumerable<SectionBaseModel>> GetSectionsBySectionAsync(string sectionId)
        {
            // Plans are left out of the query, and the plan output of SortPartsIds is discarded,
            // so only zones and biens come back.
            var ids = await UserSpaceDatabaseManager.Instance.Query($@"
SELECT Id FROM ZoneModel WHERE PredecessorId = '{EscapeSql(sectionId)}'
UNION
SELECT Id FROM BienModel WHERE PredecessorId = '{EscapeSql(sectionId)}'
").NoSync();

            var sections = new List<SectionBaseModel>();

            SortPartsIds(ids, out var zoneIds, out var bienIds,out _);

            sections.AddRange(await LazySerialization.GetBulkAsync<ZoneModel>(zoneIds).NoSync());
            sections.AddRange(await LazySerialization.GetBulkAsync<BienModel>(bienIds).NoSync());

            return sections;
        }

        public static async Task<Stack<string>> GetPredecessorIdsRecursively(string partId)
        {
            var ids = new Stack<string>();

            // The starting Id is always pushed, even if it has no row. The loop stops once
            // GetPredecessorId yields null, which covers both a missing row and a null
            // PredecessorId. Example: for plan A under bien B under root zone C, the pushes are A,
            // B, C.
            do
            {
                ids.Push(partId);
                partId = await GetPredecessorId(partId);
            }
            while (partId != null);

            // Rebuilding from the reversed enumeration keeps the root on top. With the example
            // above, popping the result gives C, B, then A.
            return new Stack<string>(ids.Reverse());
        }

        public static async Task<string> GetPredecessorId(string partId)
        {
            // The table is chosen from the literal Id prefix: "Plan" or "Bien", and anything else
            // is treated as a ZoneModel. FirstOrDefault gives null when no row matches.
            return (await UserSpaceDatabaseManager.Instance.Query($@"SELECT PredecessorId FROM {(partId.StartsWith("Plan") ? "PlanModel" : (partId.StartsWith("Bien") ? "BienModel" : "ZoneModel"))} WHERE Id = '{EscapeSql(partId)}'")
                   .NoSync()).FirstOrDefault();
        }
    }
}
