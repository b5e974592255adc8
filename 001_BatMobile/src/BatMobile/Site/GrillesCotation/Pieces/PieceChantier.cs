/*
 * Represents a site room that holds its rated checkpoints, reconciles them against the reference
 * room named by PieceId, and stores them in one serialized column. Checkpoints already kept live
 * in PointsControleChantier. Reference checkpoints with no kept counterpart get pending instances
 * in _newPointsControleChantier, which are moved into the kept list only once they leave their
 * default values. Save does that move before saving comments and the base record. BeforeSaving
 * writes the kept list to PointsControleBlob and Initialize reads it back. A helper class names
 * new rooms after their reference room, numbering them to avoid clashes.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Collections.Generic;
using SQLite;

using Nito.AsyncEx;
using Newtonsoft.Json;

using BatMobile.Database;
using BatMobile.Utils;
using BatMobile.SDK.Serialization;
using BatMobile.Services;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Referentiel.GrillesCotation;
using BatMobile.Referentiel.GrillesCotation.Pieces;
using BatMobile.Referentiel.GrillesCotation.PointsControle;
using BatMobile.Referentiel.GrillesCotation.SousPieces;

namespace BatMobile.Site.GrillesCotation.Pieces
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class PieceChantier : DocumentBase, IAncestorChild
    {
        /// <summary>
        /// Serialized form of PointsControleChantier, written by BeforeSaving and read by
        /// Initialize; kept out of JSON because the list itself travels there under
        /// "PointsControle".
        /// </summary>
        [JsonIgnore]
        [Column("PointsControleBlob")]
        public string PointsControleBlob { get; set; }

        /// <summary>
        /// Not a table column; in the database it exists only through PointsControleBlob.
        /// </summary>
        [JsonProperty("PointsControle")]
        [Ignore]
        protected List<PointControleChantier> PointsControleChantier { get; set; }

        public string IdRoot { get; set; }

        [JsonProperty("IdBien")]
        [Column("IdBien")]
        public string IdBien { get; set; }

        [JsonProperty("IdGrille")]
        [Column("IdGrille")]
        public string IdGrille { get; set; }

        [JsonProperty("PieceId")]
        [Column("PieceId")]
        public string PieceId { get; set; }

        /// <summary>
        /// Looks the reference room up by PieceId; the result can be null, and most callers below
        /// treat null as "no reference".
        /// </summary>
        public async Task<Piece> GetPieceAsync()
            => await LazySerialization.GetAsync<Piece>(PieceId).NoSync();

        /// <summary>
        /// A null piece leaves PieceId unchanged.
        /// </summary>
        public void SetGroupe(Piece piece)
        {
            if (piece != null)
                PieceId = piece.Id;
        }

        public bool IsDisabled { get; set; }

        public string Nom { get; set; }

        /// <summary>
        /// Not persisted; set by the name helper so IsDefaultAsync can tell whether the user
        /// renamed the room. When empty, the reference room's name is used instead.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DefaultName { get; set; }

        /// <summary>
        /// Kept across calls so the same pending instances, and any rating entered on them, are
        /// returned each time until they are moved into the kept list.
        /// </summary>
        protected List<PointControleChantier> _newPointsControleChantier = new List<PointControleChantier>();

        public PieceChantier() { }

        public PieceChantier(
            string idRoot,
            string id,
            string idBien,
            string idGrille,
            string pieceId
            ) : base(id)
        {
            IdRoot = idRoot;
            IdBien = idBien;
            PieceId = pieceId;
            IdGrille = idGrille;

            // Only this constructor creates the list; the parameterless path relies on
            // OnDeserialized or Initialize to avoid a null list.
            PointsControleChantier = new List<PointControleChantier>();
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            Nom = Nom ?? string.Empty;
            PointsControleChantier = PointsControleChantier ?? new List<PointControleChantier>();
        }

        public string GetAncestorId() => IdRoot;

        /// <summary>
        /// Keeps only points whose PointControleId still exists in the reference room; if the
        /// reference room cannot be resolved, nothing is returned.
        /// </summary>
        protected async Task<IEnumerable<PointControleChantier>> GetPointsControleChantierAsync()
        {
            var pieceRef = await GetPieceAsync().NoSync();
            return PointsControleChantier.Where(pointControleChantier => pieceRef != null && pieceRef.PointsControle.Any(pointControle => AreSimilarPointControle(pointControleChantier, pointControle)));
        }

        protected async Task<IEnumerable<PointControleChantier>> GetNewPointsControleChantierAsync()
        {
            var pieceRef = await GetPieceAsync().NoSync();
            if (pieceRef != null)
            {
                // First pass: adds a pending point for each reference checkpoint that has neither
                // a kept nor a pending counterpart. Example: reference A,B,C, kept A, pending B,D
                // gives pending B,D,C here.
                foreach (var pointControle in pieceRef.PointsControle.Where(pointControle => !PointsControleChantier.Any(pointControleChantier => AreSimilarPointControle(pointControleChantier, pointControle))))
                {
                    if (!_newPointsControleChantier.Any(pointControleChantier => AreSimilarPointControle(pointControleChantier, pointControle)))
                        _newPointsControleChantier.Add(new PointControleChantier(IdRoot, IdBien, Id, pointControle.Id));
                }

                // Second pass drops pending points whose checkpoint left the reference, so the
                // example ends with B,C; ToList copies because the loop removes from the list it
                // filters.
                foreach (var newPointControleChantier in _newPointsControleChantier.Where(pointControleChantier => !pieceRef.PointsControle.Any(pointControle => AreSimilarPointControle(pointControleChantier, pointControle))).ToList())
                {
                    _newPointsControleChantier.Remove(newPointControleChantier);
                }
            }

            // With no reference room the pending list is returned unchanged.
            return _newPointsControleChantier;
        }

        protected void AddPointControleChantier(PointControleChantier pointControleChantier)
        {
            PointsControleChantier.Add(pointControleChantier);
        }

        /// <summary>
        /// Matches by identifier with an ordinal, case-sensitive comparison.
        /// </summary>
        protected bool AreSimilarPointControle(PointControleChantier pointControleChantier, PointControle pointControle) =>
            String.Equals(pointControleChantier.PointControleId, pointControle.Id);

        /// <summary>
        /// Returns the first point bound to that checkpoint, stored or pending (rated, not yet saved); null entries are skipped.
        /// </summary>
        public PointControleChantier GetPointControleBoundTo(string pointControleId) =>
            PointsControleChantier.Concat(_newPointsControleChantier).ToList().FirstOrDefault(pointControleChantier => pointControleChantier?.PointControleId == pointControleId);

        /// <summary>
        /// Returns kept points, then pending ones, sorted by the position of their checkpoint in
        /// the reference room. Example: reference order A,B,C, kept B, pending A,C yields A,B,C.
        /// </summary>
        public async Task<List<PointControleChantier>> GetAllPointsControleChantierAsync()
        {
            var pointsControleChantier = new List<PointControleChantier>();
            pointsControleChantier.AddRange(await GetPointsControleChantierAsync().NoSync());
            pointsControleChantier.AddRange(await GetNewPointsControleChantierAsync().NoSync());
            var pieceRef = await GetPieceAsync().NoSync();
            var pointsControle = pieceRef?.PointsControle;
            if (pointsControleChantier.Any() && pointsControle != null)
            {
                // Resolved up front because GetPointControleAsync is asynchronous and cannot be
                // awaited inside OrderBy; a checkpoint missing from the reference list gets index
                // -1 and sorts first.
                Dictionary<PointControleChantier, PointControle> ptChantierToPtRef = new Dictionary<PointControleChantier, PointControle>();
                foreach (var ptc in pointsControleChantier)
                {
                    ptChantierToPtRef.Add(ptc, await ptc.GetPointControleAsync().NoSync());
                }
                return pointsControleChantier.OrderBy(ptc => pointsControle.IndexOf(ptChantierToPtRef[ptc])).ToList();
            }

            return pointsControleChantier;
        }

        public async Task ComputeNewPointsControleChantierAsync()
        {
            // Works on a copy because promoted points are removed from _newPointsControleChantier
            // during the loop; points still at default stay pending and are not saved.
            foreach (var pointControleChantier in (await GetNewPointsControleChantierAsync().NoSync()).ToList())
            {
                if (!await pointControleChantier.IsDefaultAsync().NoSync())
                {
                    AddPointControleChantier(pointControleChantier);
                    _newPointsControleChantier.Remove(pointControleChantier);
                }
            }
        }

        /// <summary>
        /// Every sub-room of the reference gets a key, even when it holds no points. Points whose
        /// checkpoint maps to no sub-room are dropped. A sub-room returned by the lookup but absent
        /// from SousPieces gets its own entry.
        /// </summary>
        public async Task<Dictionary<SousPiece, List<PointControleChantier>>> GetPointsControleBySousPieceAsync(GrilleCotation grille)
        {
            var pieceRef = await GetPieceAsync().NoSync();
            if (pieceRef == null)
                return new Dictionary<SousPiece, List<PointControleChantier>>();
            var ptcs = await GetAllPointsControleChantierAsync().NoSync();
            Dictionary<SousPiece, List<PointControleChantier>> sousPieceToPtcc = new Dictionary<SousPiece, List<PointControleChantier>>();
            foreach (var sousPiece in pieceRef.SousPieces)
                sousPieceToPtcc[sousPiece] = new List<PointControleChantier>();

            foreach (var ptc in ptcs)
            {
                var sousPiece = pieceRef.GetSousPieceFromPointControle((await ptc.GetPointControleAsync().NoSync())?.Id);
                if (sousPiece != null)
                {
                    List<PointControleChantier> list = null;
                    if (sousPieceToPtcc.TryGetValue(sousPiece, out list))
                    {
                        list.Add(ptc);
                        continue;
                    }

                    sousPieceToPtcc[sousPiece] = new List<PointControleChantier> { ptc };
                }
            }

            return sousPieceToPtcc;
        }

        /// <summary>
        /// Drops kept points whose reference checkpoint no longer resolves and returns this room
        /// only when something was removed, so the caller saves it only then; pending points are
        /// left alone.
        /// </summary>
        public async Task<List<ISavable>> CheckConsistencyWithReferentielAsync()
        {
            var toSave = new List<ISavable>();
            bool hasChanged = false;
            foreach (var pointControleChantier in PointsControleChantier.ToList())
            {
                var ptc = await pointControleChantier.GetPointControleAsync().NoSync();
                if (ptc == null)
                {
                    PointsControleChantier.Remove(pointControleChantier);
                    hasChanged = true;
                }
            }

            if (hasChanged)
                toSave.Add(this);

            return toSave;
        }

        /// <summary>
        /// With computeNewItems the method mutates state: rated pending points are promoted first
        /// so they count here; otherwise a rated pending point would be missed.
        /// </summary>
        public async Task<bool> IsDefaultAsync(bool computeNewItems = true)
        {
            if(computeNewItems)
                await ComputeNewPointsControleChantierAsync().NoSync();

            foreach (var ptc in PointsControleChantier)
            {
                if (!await ptc.IsDefaultAsync().NoSync())
                    return false;
            }

            // Example: DefaultName "Chambre 2" and Nom "Chambre 2" is default. After a reload
            // DefaultName is empty, so Nom is compared with the reference name, e.g. "Chambre",
            // and "Chambre 2" counts as renamed.
            string defaultName = string.IsNullOrEmpty(DefaultName) ? (await GetPieceAsync().NoSync())?.Nom : DefaultName;
            return string.Equals(Nom, defaultName);
        }

        public override async Task Save()
        {
            // Promotion runs first so comments of newly rated points are saved by the next step.
            await ComputeNewPointsControleChantierAsync().NoSync();
            await SaveCommentsAsync().NoSync();
            await base.Save().NoSync();
        }

        /*
         * Supprime les commentaire du point de controle chanter s'il a les valeurs par défaut sauvegardé
         */
        public async Task CleanLocalIfNecessaryAsync()
        {
            // Only kept points are examined; comment records still at default values are deleted
            // locally.
            foreach (var pcc in PointsControleChantier)
            {
                var comments = await pcc.GetCommentsAsync().NoSync();
                if (comments != null)
                {
                    if (comments.IsDefault())
                    {
                        await comments.DeleteLocalAsync();
                    }
                }
            }
        }

        public async Task SaveCommentsAsync()
        {
            // Comments at default values are skipped, neither saved nor deleted.
            foreach (var pcc in PointsControleChantier)
            {
                var comments = await pcc.GetCommentsAsync().NoSync();
                if (comments != null)
                {
                    if (!comments.IsDefault())
                    {
                        await comments.Save();
                    }
                }
            }
        }

         public void ConvertAsync(string idGrille)
        {
            // Only reassigns IdGrille; nothing here is asynchronous.
            IdGrille = idGrille;
        }

        #region ISerializable

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();
            PointsControleBlob = await serializer.SerializeAsync(PointsControleChantier).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();

            Nom = Nom ?? string.Empty;
            // A null deserialization result becomes an empty list, and null entries in the blob
            // are dropped.
            PointsControleChantier = (await serializer.DeserializeFromInternalObjectAsync<List<PointControleChantier>>(PointsControleBlob).NoSync())
                ?.Where(pcc => pcc != null)
                .ToList() ?? new List<PointControleChantier>();
        }

        #endregion

        public override string GetWebServiceRelativeURI() => "/pieceschantier/";

        static readonly AsyncLock _mutexSave = new AsyncLock();
    }

    public class PieceChantierDefaultNameHelper
    {
        /// <summary>
        /// Index 1 gives the bare name; any other index appends a space and the number, e.g.
        /// ("Chambre", 3) gives "Chambre 3".
        /// </summary>
        static string GetNom(string nom, int index, int count = 1)
        {
            if (index == 1)
            {
                return nom;
            }

            return nom + " " + index.ToString();
        }

        /// <summary>
        /// Groups the rooms to name by their reference room, skipping unresolved ones. Each group
        /// numbers from 1 and skips names already used in existingPiecesChantier. Names given
        /// earlier in the same batch are checked only if that collection contains those rooms.
        /// </summary>
        public static async Task SetPiecesChantierName(IEnumerable<PieceChantier> piecesChantierToSet, IEnumerable<PieceChantier> existingPiecesChantier)
        {
            Dictionary<Piece, List<PieceChantier>> pieceRefToPieceChantier = new Dictionary<Piece, List<PieceChantier>>();

            foreach (var pieceChantier in piecesChantierToSet)
            {
                var pieceRef = await pieceChantier.GetPieceAsync().NoSync();
                if (pieceRef != null)
                {
                    List<PieceChantier> list = null;
                    if(pieceRefToPieceChantier.TryGetValue(pieceRef, out list))
                    {
                        list.Add(pieceChantier);
                        continue;
                    }

                    pieceRefToPieceChantier[pieceRef] = new List<PieceChantier> { pieceChantier };
                }
            }

            foreach (var kv in pieceRefToPieceChantier)
            {
                int i = 1;
                foreach (var newPieceChantier in kv.Value)
                {
                    string nom = GetNom(kv.Key.Nom, i, kv.Value.Count());

                    // Example: existing "Chambre" and "Chambre 2", two new rooms. The first skips
                    // both names and gets "Chambre 3"; i then becomes 4, so the second gets
                    // "Chambre 4".
                    while (existingPiecesChantier.Any(pieceChantier => string.Equals(pieceChantier.Nom, nom)))
                    {
                        i++;
                        nom = GetNom(kv.Key.Nom, i, kv.Value.Count());
                    }

                    newPieceChantier.Nom = nom;
                    newPieceChantier.DefaultName = nom;
                    i++;
                }
            }
        }

        /// <summary>
        /// Single-room form; the room is named as a batch of one.
        /// </summary>
        public static Task SetPieceChantierName(PieceChantier piecesChantierToSet, IEnumerable<PieceChantier> existingPiecesChantier) => SetPiecesChantierName(new List<PieceChantier> { piecesChantierToSet }, existingPiecesChantier);
    }
}
