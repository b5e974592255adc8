/*
 * Loads grid-related records from the user-space database by a parent id: Piece, PieceChantier,
 * GrilleCotationChantierModel, GrilleCotation and CommentsPointControleChantier. Most methods run
 * a SQL query that selects only the Id column, then pass those ids to
 * LazySerialization.GetBulkAsync to load the full objects. GetGrillesByChantierAsync instead reads
 * a JSON list of ids stored on a GrilleCotationSettings row. Every filter value passes through
 * Escape before it is placed in the SQL text.
 */
namespace BatMobile.Database.Accessors
{
    using Newtonsoft.Json;
    using Skeleton.Save;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Referentiel.GrillesCotation;
    using Site.GrillesCotation;
    using Referentiel.GrillesCotation.Pieces;
    using Utils;
    using Site.GrillesCotation.Pieces;
    using Site;
    using Site.GrillesCotation.PointsControle;

    public static class GrillesAccessor
    {
        /// <summary>
        /// Pieces are matched on IdRoot, so grilleId must be the grid's own id.
        /// </summary>
        public static async Task<IEnumerable<Piece>> GetPiecesByGrilleCotationAsync(string grilleId)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM Piece WHERE IdRoot = '{Escape(grilleId)}'").NoSync();
            return await LazySerialization.GetBulkAsync<Piece>(ids).NoSync();
        }

        public static async Task<IEnumerable<PieceChantier>> GetPiecesChantierByBienAndGrilleAsync(string bienId, string grilleId)
        {
            // Rows with IsDisabled other than 0 are excluded; the other queries here apply no such
            // filter.
            var ids = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM PieceChantier WHERE IdBien = '{Escape(bienId)}' AND IdGrille = '{Escape(grilleId)}' AND IsDisabled = 0").NoSync();
            return await LazySerialization.GetBulkAsync<PieceChantier>(ids).NoSync();
        }

        /// <summary>
        /// The site's Id is read before the query runs, so chantier must not be null.
        /// </summary>
        public static async Task<IEnumerable<PieceChantier>> GetPiecesChantierBySiteAsync(SiteModel chantier)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM PieceChantier WHERE IdRoot = '{Escape(chantier.Id)}'").NoSync();
            return await LazySerialization.GetBulkAsync<PieceChantier>(ids).NoSync();
        }

        public static async Task<IEnumerable<GrilleCotationChantierModel>> GetGrillesChantierByBienAsync(string bienId)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM GrilleCotationChantierModel WHERE IdBien = '{Escape(bienId)}' ").NoSync();
            return await LazySerialization.GetBulkAsync<GrilleCotationChantierModel>(ids).NoSync();
        }

        public static async Task<IEnumerable<GrilleCotationChantierModel>> GetGrillesChantierBySiteAsync(SiteModel chantier)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM GrilleCotationChantierModel WHERE IdRoot = '{Escape(chantier.Id)}'").NoSync();
            return await LazySerialization.GetBulkAsync<GrilleCotationChantierModel>(ids).NoSync();
        }

        public static async Task<IEnumerable<GrilleCotation>> GetGrillesByChantierAsync(string chantierId)
        {
            // Only the first row's blob is used, and a missing settings row gives null.
            string idsBlob = (await UserSpaceDatabaseManager.Instance.Query($"SELECT GrillesIdsBlob FROM GrilleCotationSettings WHERE IdRoot = '{Escape(chantierId)}' ").NoSync()).FirstOrDefault();
            // A missing blob, or one that deserializes to null, becomes an empty list, so
            // GetBulkAsync never receives null; a blob of ["a","b"] yields two ids.
            var ids = (idsBlob == null ? null : JsonConvert.DeserializeObject<List<string>>(idsBlob)) ?? new List<string>();
            return await LazySerialization.GetBulkAsync<GrilleCotation>(ids).NoSync();
        }

        public static async Task<IEnumerable<CommentsPointControleChantier>> GetCommentsPointControleChantierBySiteAsync(SiteModel chantier)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM CommentsPointControleChantier WHERE IdRoot = '{Escape(chantier.Id)}'").NoSync();
            return await LazySerialization.GetBulkAsync<CommentsPointControleChantier>(ids).NoSync();
        }

        // Doubles single quotes so a value cannot break out of its SQL string literal.
        private static string Escape(object value)
        {
            // For example, a'b becomes a''b. A null value yields null, which the interpolated
            // query renders as an empty literal.
            return value?.ToString()?.Replace("'", "''");
        }
    }
}
