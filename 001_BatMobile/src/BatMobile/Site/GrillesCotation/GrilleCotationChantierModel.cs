/*
 * Tracks a site's copy of a rating grid (GrilleCotation) for one property (IdBien): which site
 * pieces (PieceChantier) belong to it, which were deleted, and how many of each reference piece
 * the composition expects. PiecesComposition holds the expected count per reference piece id, and
 * GetNewPiecesChantierAsync creates in-memory pieces until those counts are met. Each in-memory
 * piece joins PieceChantierIds only once it is no longer default, which
 * ComputeNewPiecesChantierAsync checks before every Save. The id sets and composition are held as
 * objects in memory and as serialized blob columns: BeforeSaving writes the blobs and Initialize
 * reads them back. The consistency methods merge duplicate pieces, drop pieces no longer in the
 * reference grid, and return the objects the caller must save.
 */
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Referentiel.GrillesCotation;
using BatMobile.Referentiel.GrillesCotation.Pieces;
using BatMobile.Referentiel.GrillesCotation.PointsControle;
using BatMobile.SDK.Serialization;
using BatMobile.Site.GrillesCotation.Composition;
using BatMobile.Site.GrillesCotation.Pieces;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.GrillesCotation.Settings;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Utils;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using static BatMobile.Referentiel.GrillesCotation.PointsControle.PointControle;

namespace BatMobile.Site.GrillesCotation
{

    /// <summary>
    /// Site rating grid stored as a standard SQLite table with site scope; the parameterless
    /// constructor leaves the collections null, so Initialize or OnDeserialized must run before
    /// use.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class GrilleCotationChantierModel : DocumentBase, ICommitPropertyFilter, IAncestorChild
    {
        /* CONSTRUCTORS */

        public GrilleCotationChantierModel() : base()
        {
        }

        /// <summary>
        /// Builds a new grid with empty composition and empty id sets, ready to have pieces
        /// computed against the grid named by idGrille.
        /// </summary>
        public GrilleCotationChantierModel(string id, string idRoot, string idBien, string idGrille) : base(id)
        {
            IdRoot = idRoot;
            IdBien = idBien;
            IdGrille = idGrille;
            PiecesComposition = new PiecesComposition();
            PieceChantierIds = new HashSet<string>();
            DeletedPieceChantierIds = new HashSet<string>();
        }

        /* PROPERTIES */

        [JsonProperty("IdRoot")]
        [Column("IdRoot")]
        public string IdRoot { get; set; }


        /// <summary>
        /// Serialized form of PiecesComposition stored in the database; it is filled by
        /// BeforeSaving or AddPieceChantierToCompositionAsync and read back by Initialize.
        /// </summary>
        [JsonIgnore]
        [Column("PiecesCompositionBlob")]
        public string PiecesCompositionBlob { get; set; }

        /// <summary>
        /// Expected number of site pieces per reference piece id; it is excluded from the table and
        /// travels in JSON and through PiecesCompositionBlob.
        /// </summary>
        [JsonProperty("PiecesComposition")]
        [Ignore]
        protected PiecesComposition PiecesComposition { get; set; }

        [JsonProperty("IdBien")]
        [Column("IdBien")]
        public string IdBien { get; set; }

        [JsonProperty("IdGrille")]
        [Column("IdGrille")]
        public string IdGrille { get; set; }

        /// <summary>
        /// Serialized form of PieceChantierIds, written by BeforeSaving and read by Initialize.
        /// </summary>
        [JsonIgnore]
        [Column("PieceChantierIdsBlob")]
        public string PieceChantierIdsBlob { get; set; }

        /// <summary>
        /// Ids of the site pieces registered in this grid, sent in JSON as "PieceIds"; pieces still
        /// in _newPiecesChantier are not in this set.
        /// </summary>
        [JsonProperty("PieceIds")]
        [Ignore]
        public HashSet<string> PieceChantierIds { get; protected set; }

        /// <summary>
        /// Serialized form of DeletedPieceChantierIds, written by BeforeSaving and read by
        /// Initialize.
        /// </summary>
        [JsonIgnore]
        [Column("DeletedPieceChantierIdsBlob")]
        public string DeletedPieceChantierIdsBlob { get; set; }

        /// <summary>
        /// Ids removed through RemovePieceChantierAsync, sent as "DeletedPieceIds";
        /// LoadAllPiecesChantierAsync still loads them so GetDocumentsAsync returns them.
        /// </summary>
        [JsonProperty("DeletedPieceIds")]
        [Ignore]
        public HashSet<string> DeletedPieceChantierIds { get; protected set; }

        /// <summary>
        /// Pieces created in memory to reach the composition counts but not yet registered;
        /// ComputeNewPiecesChantierAsync moves each non-default one into PieceChantierIds and out
        /// of this list.
        /// </summary>
        protected List<PieceChantier> _newPiecesChantier = new List<PieceChantier>();

        /* METHODS */

        #region DAL

        /// <summary>
        /// Retourne les pièces chantier de cette grille après une éventuelle conversion
        /// </summary>
        /// <returns></returns>
        protected async Task<IEnumerable<PieceChantier>> GetPiecesChantierAsync()
        {
            // Convertion des pièces chantier s'il y a
            await ConvertAsync()
                .NoSync();

            // Conversion runs first so that pieces loaded here already carry a grid id.
            return await LoadPiecesChantierAsync()
                .NoSync();
        }

        /// <summary>
        /// Returns the registered pieces that still match a piece of the reference grid; pieces
        /// whose reference is gone or belongs to another grid are left out.
        /// </summary>
        protected async Task<IEnumerable<PieceChantier>> GetCurrentPiecesChantierAsync()
        {
            var ret = new List<PieceChantier>();

            // The grid is fetched after the pieces, so a conversion done by GetPiecesChantierAsync
            // has already set IdGrille.
            var pieces = await GetPiecesChantierAsync().NoSync();
            var referentielPieces = await (await GetGrilleAsync().NoSync()).GetItemsAsync().NoSync();

            foreach (var piece in pieces)
            {
                foreach (var refPiece in referentielPieces)
                {
                    if (await AreSimilarPiecesAsync(piece, refPiece).NoSync())
                    {
                        ret.Add(piece);
                        // Stops at the first match so each site piece is added at most once.
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Retourne les pièces chantier qui ne sont pas déjà instanciées
        /// </summary>
        /// <returns></returns>
        protected async Task<IEnumerable<PieceChantier>> GetNewPiecesChantierAsync(IEnumerable<PieceChantier> currentPiecesChantier = null)
        {
            // Works on a copy so the new pieces added below do not change the caller's list.
            var piecesChantiers = new List<PieceChantier>(currentPiecesChantier ?? await GetCurrentPiecesChantierAsync().NoSync());
            var grille = await GetGrilleAsync().NoSync();
            // Passing false keeps IsDefaultAsync from calling ComputeNewPiecesChantierAsync, which
            // would call back into this method.
            var piecesComposition = await PiecesComposition.GetCompositionAsync(await IsDefaultAsync(false).NoSync(), grille).NoSync();
            var referentielPieces = await grille.GetItemsAsync().NoSync();

            // Only reference pieces that have a count in the composition are filled.
            foreach (var piece in referentielPieces.Where(piece => piecesComposition.ContainsKey(piece.Id)).ToList())
            {
                var piecesChantierCount = 0;

                // Counts pieces already created in earlier calls as well, so repeated calls do not
                // create the same pieces twice.
                foreach (var pieceC in _newPiecesChantier.Concat(piecesChantiers).ToList())
                {
                    piecesChantierCount += (await AreSimilarPiecesAsync(pieceC, piece).NoSync()) ? 1 : 0;
                }

                // Ajout des nouvelles pièces chantier à la liste
                while (piecesChantierCount++ < piecesComposition[piece.Id])
                {
                    var newPieceChantier = new PieceChantier(IdRoot, IdFactory.CreateId(typeof(PieceChantier)), IdBien, IdGrille, piece.Id);
                    // The piece is named against piecesChantiers, which already holds the pieces
                    // created earlier in this loop.
                    await PieceChantierDefaultNameHelper.SetPieceChantierName(newPieceChantier, piecesChantiers)
                                                        .NoSync();
                    _newPiecesChantier.Add(newPieceChantier);
                    piecesChantiers.Add(newPieceChantier);
                }
            }
            // Returns the whole in-memory list, including pieces created by earlier calls, not
            // only the ones added here.
            return _newPiecesChantier;
        }

        public string GetAncestorId()
        {
            return IdRoot;
        }

        /// <summary>
        /// Registered pieces that still match the grid, followed by the in-memory pieces that fill
        /// the composition.
        /// </summary>
        public async Task<IEnumerable<PieceChantier>> GetAllPiecesChantierAsync()
        {
            var ret = new List<PieceChantier>();
            ret.AddRange(await GetCurrentPiecesChantierAsync().NoSync());
            ret.AddRange(await GetNewPiecesChantierAsync().NoSync());
            return ret;
        }

        public Task<SiteModel> GetSiteAsync()
        {
            return LazySerialization.GetAsync<SiteModel>(IdRoot);
        }

        /// <summary>
        /// A grid with no IdGrille is converted first so that a grid id exists before the lookup.
        /// </summary>
        public async Task<GrilleCotation> GetGrilleAsync()
        {
            if (IdGrille == null)
            {
                // Convertion des pièces chantier s'il y a
                await ConvertAsync()
                    .NoSync();
            }

            // Loads the reference grid, or creates it when none is stored under this id.
            return await LazySerialization.GetOrCreateAsync<GrilleCotation>(IdGrille)
                .NoSync();
        }

        /// <summary>
        /// Registers a piece id only; the composition is not updated here.
        /// </summary>
        protected void AddPieceChantier(PieceChantier pieceChantier)
        {
            PieceChantierIds.Add(pieceChantier.Id);
        }

        protected async Task<IEnumerable<PieceChantier>> LoadPiecesChantierAsync()
        {
            var piecesChantier = await LazySerialization.GetBulkAsync<PieceChantier>(PieceChantierIds.ToList())
                .NoSync();

            return piecesChantier;
        }

        /// <summary>
        /// Loads registered and deleted pieces together, for GetDocumentsAsync.
        /// </summary>
        protected async Task<IEnumerable<PieceChantier>> LoadAllPiecesChantierAsync()
        {
            var piecesChantier = await LazySerialization.GetBulkAsync<PieceChantier>(PieceChantierIds.Concat(DeletedPieceChantierIds).ToList())
                .NoSync();

            return piecesChantier;
        }

        /// <summary>
        /// Iterates over a copy because non-default pieces are removed from _newPiecesChantier
        /// inside the loop.
        /// </summary>
        protected async Task ComputeNewPiecesChantierAsync()
        {
            foreach (var pieceChantier in (await GetNewPiecesChantierAsync().NoSync()).ToList())
            {
                // Pieces that stay default remain in memory only, so an unedited grid does not
                // store placeholder pieces.
                if (!await pieceChantier.IsDefaultAsync(true).NoSync())
                {
                    AddPieceChantier(pieceChantier);
                    _newPiecesChantier.Remove(pieceChantier);
                }
            }
        }

        /// <summary>
        /// Vérifie si la pièce chantier correspond bien au pièce passée en paramètre
        /// </summary>
        /// <param name="pieceChantier">Pièce chantier à comparer</param>
        /// <param name="piece">Pièce de référence</param>
        /// <returns></returns>
        protected async Task<bool> AreSimilarPiecesAsync(PieceChantier pieceChantier, Piece piece)
        {
            if (pieceChantier != null)
            {
                var pieceRef = await pieceChantier.GetPieceAsync().NoSync();
                return pieceRef != null && piece != null && pieceChantier.PieceId == piece.Id;
            }

            return false;
        }

        /// <summary>
        /// Vérifie si les pièces chantier passées en paramètre ont la même pièce de référence et le même nom
        /// </summary>
        /// <param name="pieceChantier1">Première pièce chantier</param>
        /// <param name="pieceChantier2">Deuxième pièce chantier</param>
        /// <returns></returns>
        protected bool AreSamePieces(PieceChantier pieceChantier1, PieceChantier pieceChantier2)
        {
            return pieceChantier1 != null && pieceChantier2 != null && string.Equals(pieceChantier1.PieceId, pieceChantier2.PieceId) && string.Equals(pieceChantier1.Nom, pieceChantier2.Nom);
        }

        /// <summary>
        /// Ajout de la pièce chantier à cette grille chantier et à la composition de cette dernière
        /// </summary>
        /// <param name="pieceChantier">Pièce chantier à ajouter à la grille</param>
        public async Task AddPieceChantierToCompositionAsync(PieceChantier pieceChantier)
        {
            // Fetching the grid first makes sure IdGrille is set before the composition is checked
            // against it.
            var grille = await GetGrilleAsync().NoSync();

            AddPieceChantier(pieceChantier);

            await PiecesComposition.CheckCompositionAsync(grille)
                                   .NoSync();

            var referentielPiece = await pieceChantier.GetPieceAsync().NoSync();

            // The composition count is raised only when the piece's reference piece still exists.
            if (referentielPiece != null)
            {
                PiecesComposition.AddPiece(pieceChantier.PieceId);
            }

            // Keeps the blob column in line with the new composition at once, without waiting for
            // BeforeSaving.
            PiecesCompositionBlob = JsonConvert.SerializeObject(PiecesComposition);
        }

        /// <summary>
        /// Suppression d'une pièce chantier de cette grille chantier et de la composition de cette dernière
        /// </summary>
        /// <param name="pieceChantier">Pièce chantier à supprimer de la grille</param>
        public async Task RemovePieceChantierAsync(PieceChantier pieceChantier)
        {
            var grille = await GetGrilleAsync().NoSync();

            // A piece that was never registered only needs to leave the in-memory list.
            if (_newPiecesChantier.Contains(pieceChantier))
            {
                _newPiecesChantier.Remove(pieceChantier);
                await PiecesComposition.CheckCompositionAsync(grille)
                                      .NoSync();
            }

            // The id moves to the deleted set, so LoadAllPiecesChantierAsync still loads this
            // piece for GetDocumentsAsync.
            PieceChantierIds.Remove(pieceChantier.Id);
            DeletedPieceChantierIds.Add(pieceChantier.Id);

            // DeleteAsync is awaited before Save, so the piece's saved state comes after the
            // deletion.
            await pieceChantier.DeleteAsync()
                               .NoSync();

            await pieceChantier.Save()
                               .NoSync();

            await PiecesComposition.CheckCompositionAsync(grille)
                                   .NoSync();

            var referentielPiece = await pieceChantier.GetPieceAsync().NoSync();
            // The composition count drops only when the reference piece still exists, mirroring
            // AddPieceChantierToCompositionAsync.
            if (referentielPiece != null)
            {
                PiecesComposition.RemovePiece(pieceChantier.PieceId);
            }

            // Reconciles the rest of the grid with the reference grid and saves every object it
            // reports.
            foreach (var s in await CheckConsistencyWithReferentielAsync().NoSync())
            {
                await s.Save()
                       .NoSync();
            }
        }

        /// <summary>
        /// Calcule l'avancement d'une PieceChantier.
        /// </summary>
        /// <returns>Le couple (Pondération, Ponderration x Avancement).</returns>
        protected async Task<(double, double)> ComputePieceAsync(PieceChantier pieceChantier)
        {
            double totalPonderation = 0, advancementGrille = 0;
            double ponderationSousPieces = 0, advancementPiece = 0;
            var pieceRef = await pieceChantier.GetPieceAsync().NoSync();
            if (pieceRef != null)
            {
                foreach (var sousPiece in pieceRef.SousPieces)
                {
                    ponderationSousPieces += sousPiece.Ponderation;
                    double ponderationPointsControle = 0, advancementSousPiece = 0;
                    foreach (var pointControle in sousPiece.PointsControle)
                    {
                        var pointControleChantier = pieceChantier.GetPointControleBoundTo(pointControle.Id);
                        // A reference control point with no site counterpart counts with its full
                        // weight and zero progress.
                        if (pointControleChantier == null)
                        {
                            ponderationPointsControle += pointControle.Ponderation;
                            advancementSousPiece += pointControle.Ponderation * (pointControleChantier?.GetAdvancementRatio() ?? 0);
                        }
                        else if (pointControleChantier.Conforme.GetValueOrDefault() != ConformeValue.SansObjet)
                        {
                            ponderationPointsControle += pointControle.Ponderation;
                            advancementSousPiece += pointControle.Ponderation * (pointControleChantier?.GetAdvancementRatio() ?? 0);
                        }
                    }
                    double sousPieceAdvancementRatio = 0d;
                    // Guards against dividing by zero when every control point of the sub-piece
                    // was skipped or weighs zero.
                    if (ponderationPointsControle != 0)
                    {
                        sousPieceAdvancementRatio = advancementSousPiece / ponderationPointsControle;
                    }
                    else
                    {
                        ponderationSousPieces -= sousPiece.Ponderation; // On ne prend pas en compte les SousPieces dont les points de contrôle ont une pondération nulle.
                    }

                    advancementPiece += sousPiece.Ponderation * sousPieceAdvancementRatio;
                }

                double pieceAdvancementRatio = 0;
                // A piece counts toward the grid total only when at least one sub-piece kept some
                // weight; otherwise it returns (0, 0).
                if (ponderationSousPieces != 0)
                {
                    pieceAdvancementRatio = advancementPiece / ponderationSousPieces;
                    totalPonderation += pieceRef.Ponderation;
                }
                advancementGrille += pieceRef.Ponderation * pieceAdvancementRatio;
            }
            return (totalPonderation, advancementGrille);
        }

        /// <summary>
        /// Averages all pieces, registered and new, weighted by piece; returns Business.sansObjet
        /// when no piece carries weight, for example when the grid has no pieces.
        /// </summary>
        public async Task<string> GetAdvancementRatioAsync(CancellationToken ct = default(CancellationToken))
        {
            double totalPonderation = 0, advancementGrille = 0;
            foreach (var pieceChantier in await GetAllPiecesChantierAsync().NoSync())
            {
                // Cancellation is checked once per piece, before its progress is computed.
                ct.ThrowIfCancellationRequested();
                var (totalPond, advancement) = await ComputePieceAsync(pieceChantier).NoSync();

                totalPonderation += totalPond;
                advancementGrille += advancement;
            }

            // The ratio is turned into text with the default ToString of the double.
            return totalPonderation != 0 ? (advancementGrille / totalPonderation).ToString() : Business.sansObjet;
        }

        /// <summary>
        /// Vérifie la grille de cotation et la corrigeen cas de doublon en prenant 
        /// comme référence le premier élément de la liste des doublons et en fonction
        /// de la conformité des points de contrôle
        /// </summary>
        /// <param name="reserves">La liste des réserves GDC</param>
        /// <returns></returns>
        public async Task<List<ISavable>> CheckConsistencyAsync(IEnumerable<ReserveGdcModel> reserves)
        {
            var toSave = new List<ISavable>();
            var hasChanged = false;

            // Pieces are sorted by Id, so the kept piece in each duplicate group is the first one
            // in that order.
            var allPiecesList = (await GrillesAccessor.GetPiecesChantierByBienAndGrilleAsync(IdBien, IdGrille).NoSync()).Where(pieceChantier => !pieceChantier.ToDelete).OrderBy(pc => pc.Id).ToList();

            foreach (var pieceChantier in allPiecesList.Where(pieceChantier => !pieceChantier.ToDelete))
            {
                // Pieces found in storage but missing from PieceChantierIds are registered, and
                // the grid is marked for saving.
                if (!PieceChantierIds.Contains(pieceChantier.Id))
                {
                    PieceChantierIds.Add(pieceChantier.Id);
                    hasChanged = true;
                }
            }

            // Pieces sharing the same reference piece id and name are treated as duplicates.
            var duplicatesPiecesChantier = allPiecesList.GroupBy(pieceChantier => new KeyValuePair<string, string>(pieceChantier.PieceId, pieceChantier.Nom));

            foreach (var duplicatePiecesChantierGroup in duplicatesPiecesChantier.Where(duplicatePiecesChantier => duplicatePiecesChantier.Count() > 1).ToList())
            {
                var pieceChantier = duplicatePiecesChantierGroup.First();
                foreach (var duplicatePiecesChantier in duplicatePiecesChantierGroup.Skip(1))
                {
                    var ptcs = await duplicatePiecesChantier.GetAllPointsControleChantierAsync().NoSync();
                    // Iterates over a copy because default points are removed from ptcs inside the
                    // loop; only points with real input are merged.
                    foreach (var ptc in ptcs.ToList())
                    {
                        if (await ptc.IsDefaultAsync().NoSync())
                        {
                            ptcs.Remove(ptc);
                        }
                    }

                    foreach (var duplicatePointControleChantier in ptcs)
                    {
                        // Finds the point of the kept piece that matches the same reference
                        // control point.
                        var pointControleChantier = (await pieceChantier.GetAllPointsControleChantierAsync().NoSync()).FirstOrDefault(p => string.Equals(p.PointControleId, duplicatePointControleChantier.PointControleId));
                        if (pointControleChantier != null)
                        {
                            // GetMainConformity decides which of the two conformity values the
                            // merged point keeps.
                            pointControleChantier.Conforme = pointControleChantier.Conforme.GetMainConformity(duplicatePointControleChantier.Conforme);

                            // Reserves that pointed at the duplicate's control point are moved to
                            // the kept piece and added to the save list.
                            foreach (var reserve in reserves.Where(reserve => string.Equals(reserve.PieceChantierId, duplicatePointControleChantier.PieceChantierId) && string.Equals(duplicatePointControleChantier.PointControleId, reserve.PointControleId)))
                            {
                                reserve.PieceChantierId = pieceChantier.Id;
                                reserve.PointControleId = pointControleChantier.PointControleId;
                                toSave.Add(reserve);
                            }
                        }
                    }

                    // The duplicate is unregistered and disabled rather than deleted, then added
                    // to the save list.
                    PieceChantierIds.Remove(duplicatePiecesChantier.Id);
                    duplicatePiecesChantier.IsDisabled = true;
                    toSave.Add(duplicatePiecesChantier);
                }

                // Lets the kept piece create any control points it is missing after the merge.
                await pieceChantier.ComputeNewPointsControleChantierAsync().NoSync();
                toSave.Add(pieceChantier);
            }

            // When ids were added, the grid and all its registered pieces are saved too.
            if (hasChanged)
            {
                toSave.Add(this);
                toSave.AddRange((await GetPiecesChantierAsync().NoSync()).Cast<ISavable>());
            }

            return toSave;
        }

        /// <summary>
        /// Vérifie la grille de cotation et la met à jour en fonction des modifications
        /// survenues dans le référentiel
        /// </summary>
        public async Task<List<ISavable>> CheckConsistencyWithReferentielAsync()
        {
            var toSave = new List<ISavable>();
            var hasChanged = false;

            // On retire de la composition les pièces qui ne sont plus dans la grille
            var grille = await GetGrilleAsync().NoSync();
            // Iterates over a copy of the keys because RemovePieceId changes the composition
            // inside the loop.
            foreach (var pieceId in (await PiecesComposition.GetCompositionAsync(await IsDefaultAsync(false).NoSync(), grille).NoSync()).Keys.ToList())
            {
                if (!(await grille.GetItemsAsync().NoSync()).Any(piece => string.Equals(piece.Id, pieceId)))
                {
                    PiecesComposition.RemovePieceId(pieceId);
                    hasChanged = true;
                }
            }

            // On supprime les pièces chantiers qui ne sont plus liées à des pièces
            foreach (var pieceChantier in await GetPiecesChantierAsync().NoSync())
            {
                var referentielPiece = await pieceChantier.GetPieceAsync().NoSync();
                // A piece whose reference piece no longer resolves is unregistered but not added
                // to DeletedPieceChantierIds.
                if (referentielPiece == null)
                {
                    PieceChantierIds.Remove(pieceChantier.Id);
                    hasChanged = true;
                    continue;
                }

                // On met à jour les pièces
                toSave.AddRange(await pieceChantier.CheckConsistencyWithReferentielAsync().NoSync());
            }

            // GetPiecesChantierAsync runs after the removals, so only the pieces still registered
            // are added.
            if (hasChanged)
            {
                toSave.Add(this);
                toSave.AddRange((await GetPiecesChantierAsync().NoSync()).Cast<ISavable>());
            }

            return toSave;
        }

        /// <summary>
        /// A grid counts as default while no piece is registered; with computeNewItems, edited
        /// in-memory pieces are registered first and can make it non-default.
        /// </summary>
        public async Task<bool> IsDefaultAsync(bool computeNewItems = true)
        {
            if (computeNewItems)
            {
                await ComputeNewPiecesChantierAsync()
                    .NoSync();
            }

            return PieceChantierIds.Count() == 0;
        }

        #endregion

        #region Serialization - Deserialization


        /// <summary>
        /// Called after deserialization so that collections missing from incoming JSON are never
        /// left null.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext c)
        {
            PieceChantierIds = PieceChantierIds ?? new HashSet<string>();
            DeletedPieceChantierIds = DeletedPieceChantierIds ?? new HashSet<string>();
            PiecesComposition = PiecesComposition ?? new PiecesComposition();
        }

        /// <summary>
        /// A grid with a blank Id is not saved at all.
        /// </summary>
        public async override Task Save()
        {
            if (!string.IsNullOrWhiteSpace(Id))
            {
                // On calcule les nouvelles pièces chantier pour le serveur avant
                await ComputeNewPiecesChantierAsync()
                    .NoSync();

                // Base save runs after new pieces are registered, so PieceChantierIds already
                // holds their ids and the loop below saves them too.
                await base.Save()
                    .NoSync();

                foreach (var piece in await GetPiecesChantierAsync().NoSync())
                {
                    await piece.Save()
                        .NoSync();
                }
            }
        }

        /// <summary>
        /// Forwards the local cleanup to each registered piece; deleted pieces are not included.
        /// </summary>
        public async Task CleanLocalIfNecessaryAsync()
        {
            if (!string.IsNullOrWhiteSpace(Id))
            {
                foreach (var piece in await GetPiecesChantierAsync().NoSync())
                {
                    await piece.CleanLocalIfNecessaryAsync()
                        .NoSync();
                }
            }
        }

        /// <summary>
        /// Writes the id sets and the composition into their blob columns before the row is stored.
        /// </summary>
        public async override Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();

            PieceChantierIdsBlob = await serializer.SerializeAsync(PieceChantierIds).NoSync();
            DeletedPieceChantierIdsBlob = await serializer.SerializeAsync(DeletedPieceChantierIds).NoSync();
            PiecesCompositionBlob = await serializer.SerializeAsync(PiecesComposition).NoSync();
        }

        /// <summary>
        /// Restores the collections from the blob columns, using empty ones when a blob gives null.
        /// </summary>
        public async override Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();

            PiecesComposition = await serializer.DeserializeFromInternalObjectAsync<PiecesComposition>(PiecesCompositionBlob).NoSync() ?? new PiecesComposition();
            PieceChantierIds = await serializer.DeserializeFromInternalObjectAsync<HashSet<string>>(PieceChantierIdsBlob).NoSync() ?? new HashSet<string>();
            DeletedPieceChantierIds = await serializer.DeserializeFromInternalObjectAsync<HashSet<string>>(DeletedPieceChantierIdsBlob).NoSync() ?? new HashSet<string>();
        }

        public async override Task<IEnumerable<ISynchronizable>> GetDocumentsAsync()
        {
            // Adds every registered and deleted piece to the base documents.
            var documents = new List<ISynchronizable>(await base.GetDocumentsAsync().NoSync());

            documents.AddRange(await LoadAllPiecesChantierAsync().NoSync());

            return documents;
        }

        public override string GetWebServiceRelativeURI()
        {
            return "/grilleschantier/";
        }

        /// <summary>
        /// Méthode pour rattacher la grille chantier et ses pièces chantier à une grille de cotation si aucune n'est définie
        /// </summary>
        /// <returns></returns>
        public async Task<List<ISavable>> ConvertAsync()
        {
            var toSave = new List<ISavable>();
            if (IdGrille == null)
            {
                var chantier = await GetSiteAsync().NoSync();
                // Uses the first grid from the site's rating-grid settings; when the site has
                // none, a new id is created, which GetGrilleAsync then creates through
                // GetOrCreateAsync.
                var idGrille = (await (await chantier.GetGrilleCotationSettingsAsync().NoSync()).GetGrillesAsync().NoSync()).FirstOrDefault()?.Id;
                if (idGrille == null)
                {
                    idGrille = IdFactory.CreateId(typeof(GrilleCotation));
                }

                IdGrille = idGrille;
                // The composition and every registered piece are moved to the chosen grid id.
                PiecesComposition.Convert(idGrille);
                foreach (var piece in await LoadPiecesChantierAsync().NoSync())
                {
                    piece.ConvertAsync(idGrille);
                    toSave.Add(piece);
                }
            }
            return toSave;
        }

        /// <summary>
        /// DeletedPieceChantierIds is the only property this filter reports.
        /// </summary>
        public IEnumerable<string> GetIgnoredProperties()
        {
            return new List<string>
            {
                Tools.GetPropertyName(() => DeletedPieceChantierIds)
            };
        }
    }
    #endregion
}
