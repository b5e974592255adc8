/*
 * Presents one piece of a site's grille, or the "all" entry when no piece is set, with its
 * sous-pieces and a completion percentage. LoadAsync builds a view model per sous-piece and puts
 * an aggregate entry holding every point at index 0. It then wires each point's StateChanged to
 * this piece and to every sous-piece, fills the displayed list and computes completion in the
 * background. Later state changes recompute completion and raise CompletionChanged. Unload
 * cascades to the sous-pieces, and equality is by piece Id.
 */
using BatMobile.Modules;
using BatMobile.Referentiel.GrillesCotation.SousPieces;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Utils;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.GrillesCotation.Pieces
{
    public class PieceChantierViewModel : ObservableObject
    {
        private SiteModel _chantier;
        private ModuleContext _moduleContext;
        private string _completion;

        /// <summary>
        /// Raised after a state-change recomputation, not after the initial background computation
        /// started by LoadAsync.
        /// </summary>
        public event System.Action CompletionChanged;

        public PieceChantier PieceChantier { get; protected set; }
        public string Nom { get { return PieceChantier == null ? Business.all1 : PieceChantier.Nom; } }
        public string Completion { get { return _completion; } set { _completion = value; OnPropertyChanged("Completion"); } }
        public bool CompletionVisibility { get { return PieceChantier != null; } }
        public string Id { get { return PieceChantier == null ? null : PieceChantier.Id; } }
        public bool All { get { return PieceChantier == null; } }
        public ObservableCollectionExtended<SousPieceViewModel> SousPiecesChantier { get; set; }
        public ObservableCollectionExtended<SousPieceViewModel> DisplayedSousPiecesChantier { get; set; }

        /// <summary>
        /// Shared by both public constructors; a PieceChantier left null is what makes All true.
        /// </summary>
        protected PieceChantierViewModel(SiteModel chantier, ModuleContext moduleContext)
        {
            _chantier = chantier;
            _moduleContext = moduleContext;
        }

        public PieceChantierViewModel(SiteModel chantier, PieceChantier pieceChantier, ModuleContext moduleContext) : this(chantier, moduleContext)
        {
            PieceChantier = pieceChantier;
            SousPiecesChantier = new ObservableCollectionExtended<SousPieceViewModel>();
            DisplayedSousPiecesChantier = new ObservableCollectionExtended<SousPieceViewModel>();
        }

        /// <summary>
        /// Builds the "all" entry: it has no piece and a single aggregate sous-piece at index 0,
        /// holding the given points ordered by piece name, then by sous-piece name.
        /// </summary>
        public PieceChantierViewModel(SiteModel chantier, ModuleContext moduleContext, IEnumerable<PointControleChantierViewModel> pointsControleChantierVM) : this(chantier, moduleContext)
        {
            SousPiecesChantier = new ObservableCollectionExtended<SousPieceViewModel>();
            SousPiecesChantier.Insert(0, new SousPieceViewModel(pointsControleChantierVM.OrderBy(pt => pt.NomPiece).ThenBy(pt => pt.NomSousPiece), true));
            DisplayedSousPiecesChantier = new ObservableCollectionExtended<SousPieceViewModel>();
        }

        /// <summary>
        /// Writes "0.0%" for the all entry and Business.sansObjet when ComputeCompletionAsync
        /// returns -1. Otherwise it writes the ratio times 100 with one decimal, so 0.625 becomes
        /// 62.5%.
        /// </summary>
        private async Task SetCompletionAsync(IEnumerable<SousPieceViewModel> sousPieces)
        {
            var ret = "";

            if (!All)
            {
                var advancementPiece = await ComputeCompletionAsync(sousPieces);

                if (advancementPiece != -1)
                {
                    ret = $"{advancementPiece * 100:0.0}%";
                }
                else
                {
                    ret = Business.sansObjet;
                }
            }
            else
            {
                ret = $"{0:0.0}%";
            }

            Completion = ret;
        }

        /// <summary>
        /// Computes a weighted mean of weighted means. Each sous-piece ratio is the sum of point
        /// ponderation times advancement ratio over the weights of points not marked SansObjet. The
        /// piece ratio then weights those by sous-piece ponderation. Example: sous-piece A (weight
        /// 2) with points 1×1.0 and 3×0.5 gives 2.5/4 = 0.625. Sous-piece B (weight 1), holding
        /// only SansObjet points, drops out, so the piece is 2×0.625/2 = 0.625. Returns -1 when no
        /// weight remains.
        /// </summary>
        private async Task<double> ComputeCompletionAsync(IEnumerable<SousPieceViewModel> sousPieces)
        {
            var ponderationSousPieces = 0d;
            var advancementPiece = 0d;

            // Entries without a SousPiece, such as the aggregate entry at index 0, are left out so
            // their points are not counted twice.
            foreach (SousPieceViewModel sousPieceChantierVM in sousPieces.Where(sp => sp.SousPiece != null))
            {
                ponderationSousPieces += sousPieceChantierVM.SousPiece.Ponderation;

                var ponderationPointsControle = 0d;
                var advancementSousPiece = 0d;

                foreach (PointControleChantierViewModel pointControleVM in sousPieceChantierVM.PointsControle)
                {
                    PointControleChantier pointControleChantier = pointControleVM.PointControleChantier;
                    var pointControle = await pointControleChantier.GetPointControleAsync();

                    if (pointControle != null)
                    {
                        if (pointControleChantier == null)
                        {
                            ponderationPointsControle += pointControle.Ponderation;
                            advancementSousPiece += pointControle.Ponderation * (pointControleChantier?.GetAdvancementRatio() ?? 0);
                        }
                        else
                        {
                            // A SansObjet point adds to neither the weight nor the advancement.
                            if (pointControleChantier.Conforme.GetValueOrDefault() != ConformeValue.SansObjet)
                            {
                                ponderationPointsControle += pointControle.Ponderation;
                                advancementSousPiece += pointControle.Ponderation * (pointControleChantier?.GetAdvancementRatio() ?? 0);
                            }
                        }
                    }
                }

                var sousPieceAdvancementRatio = 0d;

                // A sous-piece with no counted weight keeps a ratio of 0, so the term added below
                // is zero, and its ponderation is taken out of the piece denominator.
                if (ponderationPointsControle != 0)
                    sousPieceAdvancementRatio = advancementSousPiece / ponderationPointsControle;
                else
                    ponderationSousPieces -= sousPieceChantierVM.SousPiece.Ponderation;
                advancementPiece += sousPieceChantierVM.SousPiece.Ponderation * sousPieceAdvancementRatio;
            }

            var pieceAdvancementRatio = 0d;

            if (ponderationSousPieces != 0)
                pieceAdvancementRatio = advancementPiece / ponderationSousPieces;
            else
                return -1;

            return pieceAdvancementRatio;
        }

        /// <summary>
        /// Index 0 holds the aggregate entry, so Skip(1) shows only the real sous-pieces.
        /// </summary>
        public void ResetDisplayedSousPieces()
        {
            DisplayedSousPiecesChantier.Clear();
            DisplayedSousPiecesChantier.AddRange(SousPiecesChantier.Skip(1));
        }

        /// <summary>
        /// Shows only the chosen sous-piece; a selection not in SousPiecesChantier leaves the
        /// display empty.
        /// </summary>
        public void UpdateDisplayedSousPieces(SousPieceViewModel selected)
        {
            DisplayedSousPiecesChantier.Clear();

            if (SousPiecesChantier.Contains(selected))
                DisplayedSousPiecesChantier.Add(selected);
        }

        /// <summary>
        /// Needs PieceChantier to be set. Points under a null sous-piece key are dropped from both
        /// the sous-pieces and the aggregate entry.
        /// </summary>
        public async Task LoadAsync(GrilleCotationChantierModel grilleChantier, ObservableCollection<ReserveGdcItemViewModel> reserves, Command<PointControleChantierViewModel> addItemCommand, Command<LinkItemAction> linkReserveCommand)
        {
            var allPointsControleChantierVM = new List<PointControleChantierViewModel>();

            var sousPieceToPtcs = await PieceChantier.GetPointsControleBySousPieceAsync(await grilleChantier.GetGrilleAsync());

            var sousPieces = new List<SousPieceViewModel>();
            foreach (var kv in sousPieceToPtcs)
            {
                SousPiece sousPiece = kv.Key;

                if (sousPiece != null)
                {
                    var pointsControleVM = kv.Value.Select(pointControle => new PointControleChantierViewModel(_chantier, pointControle, PieceChantier.Nom, sousPiece.Nom, _moduleContext, grilleChantier, reserves, addItemCommand, linkReserveCommand)).ToList();
                    allPointsControleChantierVM.AddRange(pointsControleVM);

                    var spVM = new SousPieceViewModel(sousPiece);
                    await spVM.LoadAsync(pointsControleVM);
                    sousPieces.Add(spVM);
                }
            }

            // Inserted at index 0, the slot ResetDisplayedSousPieces skips; its null SousPiece
            // also keeps it out of the completion sums.
            SousPiecesChantier.Insert(0, new SousPieceViewModel(allPointsControleChantierVM, false));

            foreach (var pointControleChantierVM in allPointsControleChantierVM)
            {
                pointControleChantierVM.StateChanged += PointControleStateHasChanged;

                // Every sous-piece listens to every point, not only its own, so any point change
                // makes all sous-pieces recompute.
                foreach (var sousPVM in sousPieces)
                    pointControleChantierVM.StateChanged += sousPVM.CollectionHasChanged;
            }

            SousPiecesChantier.AddRange(sousPieces);
            ResetDisplayedSousPieces();

            // Not awaited, so LoadAsync returns before Completion is set.
            _ = Task.Run(async () =>
            {
                await SetCompletionAsync(SousPiecesChantier);
            });
        }

        public void Unload()
        {
            foreach (SousPieceViewModel sousPieceChantierVM in SousPiecesChantier)
            {
                sousPieceChantierVM.Unload();
            }
        }

        /// <summary>
        /// As an async void event handler, its exceptions do not reach the event raiser.
        /// CompletionChanged fires only after Completion has been updated.
        /// </summary>
        public async void PointControleStateHasChanged(object sender, StateChangedEventArgs e)
        {
            await SetCompletionAsync(SousPiecesChantier);
            CompletionChanged?.Invoke();
        }

        /// <summary>
        /// The all entry always counts as default. Otherwise the piece's new control points are
        /// computed first, so the check takes them into account.
        /// </summary>
        public async Task<bool> IsDefaultAsync()
        {
            if (All)
                return true;

            await PieceChantier.ComputeNewPointsControleChantierAsync();
            return await PieceChantier.IsDefaultAsync(true);
        }

        /// <summary>
        /// Two view models are equal when their Ids are equal, so two all entries (both with a null
        /// Id) compare equal. GetHashCode uses 0 for a null Id to stay consistent with this.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;

            var espace = (PieceChantierViewModel)obj;
            return string.Equals(Id, espace.Id);
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
