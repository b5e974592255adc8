/*
 * Holds one control point's result inside a site room, stored as JSON with the ids that link it to
 * its root, property, room and reference point. Related objects (comments, property model, room,
 * reference point) are loaded by id through LazySerialization when asked for, not kept as fields.
 * Comments live under an id derived from this record, so the room and point ids must be set before
 * they are looked up. IsDefaultAsync treats the record as untouched only when it has no conformity
 * value, no non-default comments and no matching reserve.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation.Pieces;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Referentiel.GrillesCotation.Pieces;
using BatMobile.Referentiel.GrillesCotation.PointsControle;

namespace BatMobile.Site.GrillesCotation.PointsControle
{
    [Serializable]
    public class PointControleChantier
    {
        /// <summary>
        /// Protected, yet JsonProperty makes Newtonsoft read and write it, so the root id survives
        /// a round trip.
        /// </summary>
        [JsonProperty(nameof(IdRoot))]
        protected string IdRoot { get; set; }

        [JsonProperty(nameof(IdBien))]
        public string IdBien { get; protected set; }

        [JsonProperty(nameof(PieceChantierId))]
        public string PieceChantierId { get; set; }

        [JsonProperty(nameof(PointControleId))]
        public string PointControleId { get; protected set; }

        [JsonProperty(nameof(Id))]
        public string Id { get; protected set; }

        [JsonProperty(nameof(Conforme))]
        public ConformeValue? Conforme { get; set; }
        
        /// <summary>
        /// Parameterless constructor for deserialization; the ids are then filled from JSON.
        /// </summary>
        public PointControleChantier() { }

        public PointControleChantier(string idRoot, string idBien, string pieceChantierId, string pointControleId)
        {
            IdRoot = idRoot;
            IdBien = idBien;
            PointControleId = pointControleId;
            PieceChantierId = pieceChantierId;
            // Each new instance gets its own generated id, separate from the point and room ids.
            Id = IdFactory.CreateId(typeof(PointControleChantier));
        }

        #region Get methods
        public async Task<CommentsPointControleChantier> GetOrCreateCommentsAsync()
        {
            var comments = await GetCommentsAsync().NoSync();
            // A newly built comments object is returned here, not stored.
            if (comments == null)
                comments = new CommentsPointControleChantier(IdRoot, CommentsPointControleChantier.GetDefaultIdFromPointControleChantier(this),
                    IdBien, PieceChantierId, PointControleId);
            return comments;
        }

        public async Task<CommentsPointControleChantier> GetCommentsAsync() {
            return await LazySerialization.GetAsync<CommentsPointControleChantier>(CommentsPointControleChantier.GetDefaultIdFromPointControleChantier(this), null);
        }

        public Task<BienModel> GetBienModelAsync() {
            return LazySerialization.GetAsync<BienModel>(IdBien, null);
        }

        public Task<PieceChantier> GetPieceChantierAsync() {
            return LazySerialization.GetAsync<PieceChantier>(PieceChantierId, null);
        }

        public async Task<PointControle> GetPointControleAsync() {
            var piece = await GetPieceChantierAsync().NoSync();
            // If the room has no piece, the null-conditional yields null instead of a point.
            return (await piece.GetPieceAsync().NoSync())?.GetPointControle(PointControleId);
        }
        #endregion

        public async Task<bool> IsDefaultAsync()
        {
            if (Conforme != null)
                return false;

            var comments = await GetCommentsAsync().NoSync();
            if (comments != null && !comments.IsDefault())
                return false;

            // Reserves belong to the property, so they are filtered below to this point and room.
            var reserves = await (await GetBienModelAsync().NoSync()).GetReservesGDCAsync().NoSync();
            if (!Conforme.HasValue && (comments == null || comments.IsDefault())
                && !reserves.Any(reserve => string.Equals(reserve.PointControleId, PointControleId) 
                && string.Equals(reserve.PieceChantierId, PieceChantierId)))
                return true;
            return false;
        }

        public double GetAdvancementRatio()
        {
            // Conforme gives 1; any other value or null gives 0.
            return Conforme == ConformeValue.Conforme ? 1 : 0;
        }

        public ReserveGdcModel AddReserveAsync(ReserveGdcModel reserve) {
            // The reserve is changed in place and the same object is returned, with no awaiting.
            reserve.AssociateWithPointControle(PointControleId, PieceChantierId);
            return reserve;
        }
    }
}
