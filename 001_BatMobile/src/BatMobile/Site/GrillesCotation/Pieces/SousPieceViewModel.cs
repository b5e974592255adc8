/*
 * Shows one sous-piece, or an aggregate entry when SousPiece is null, with its control point view
 * models and a completion percentage. LoadAsync takes the points, loads each one in turn, then
 * starts the completion computation in the background. CollectionHasChanged repeats that
 * computation when any point's state changes, and Unload cascades to every point.
 */
using BatMobile.Referentiel.GrillesCotation.SousPieces;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Utils;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace BatMobile.Site.GrillesCotation.Pieces
{
    public class SousPieceViewModel : ObservableObject
    {
        private string _completion;

        public SousPiece SousPiece { get; protected set; }
        public string Nom { get { return SousPiece == null ? Business.all1 : SousPiece.Nom; } }
        public string Completion { get { return _completion; } set { _completion = value; OnPropertyChanged("Completion"); } }
        public bool CompletionVisibility { get { return SousPiece != null; } }
        public string Id { get { return SousPiece == null ? null : SousPiece.Id; } }
        public ObservableCollection<PointControleChantierViewModel> PointsControle { get; protected set; }

        public SousPieceViewModel(SousPiece sousPiece)
        {
            SousPiece = sousPiece;
            PointsControle = new ObservableCollectionExtended<PointControleChantierViewModel>();
        }

        /// <summary>
        /// Builds the aggregate entry: with no SousPiece, Nom shows the "all" text, Id is null and
        /// completion reads 0.0%.
        /// </summary>
        public SousPieceViewModel(IEnumerable<PointControleChantierViewModel> pointsControle, bool all) : this(null)
        {
            PointsControle = new ObservableCollectionExtended<PointControleChantierViewModel>(pointsControle);
        }

        /// <summary>
        /// Follows the same text rules as the piece: 0.0% without a SousPiece, Business.sansObjet
        /// for -1, and otherwise the ratio as a percentage with one decimal.
        /// </summary>
        private async Task SetCompletionAsync(IEnumerable<PointControleChantierViewModel> pointsControle)
        {
            var ret = "";

            if (SousPiece != null)
            {
                var advancementSousPiece = await ComputeCompletionAsync(pointsControle);

                if (advancementSousPiece != -1)
                {
                    ret = $"{advancementSousPiece * 100:0.0}%";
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
        /// Divides the sum of ponderation times advancement ratio by the sum of ponderations,
        /// counting only points not marked SansObjet. Example: weights 2 at ratio 1.0 and 2 at
        /// ratio 0, plus a weight 5 marked SansObjet, give 2/4 = 0.5, shown as 50.0%. When every
        /// point is SansObjet or the list is empty, the weight sum is 0 and -1 is returned.
        /// </summary>
        private async Task<double> ComputeCompletionAsync(IEnumerable<PointControleChantierViewModel> pointsControle)
        {
            var ponderationPointsControle = 0d;
            var advancementSousPiece = 0d;

            // The loop runs on a thread-pool task, and the totals are read only after that task
            // completes.
            await Task.Run(async () =>
            {
                foreach (PointControleChantierViewModel pointControleVM in pointsControle)
                {
                    PointControleChantier pointControleChantier = pointControleVM.PointControleChantier;
                    var pointControle = await pointControleChantier.GetPointControleAsync().NoSync();

                    if (pointControle != null)
                    {
                        if (pointControleChantier == null)
                        {
                            ponderationPointsControle += pointControle.Ponderation;
                            advancementSousPiece += pointControle.Ponderation * (pointControleChantier?.GetAdvancementRatio() ?? 0);
                        }
                        else
                        {
                            if (pointControleChantier.Conforme.GetValueOrDefault() != ConformeValue.SansObjet)
                            {
                                ponderationPointsControle += pointControle.Ponderation;
                                advancementSousPiece += pointControle.Ponderation * (pointControleChantier?.GetAdvancementRatio() ?? 0);
                            }
                        }
                    }
                }
            }).NoSync();

            var sousPieceAdvancementRatio = 0d;

            if (ponderationPointsControle != 0)
                sousPieceAdvancementRatio = advancementSousPiece / ponderationPointsControle;
            else
                return -1;

            return sousPieceAdvancementRatio;
        }

        /// <summary>
        /// Replaces PointsControle with a new collection of the given points and loads them one
        /// after another. The completion computation is then started without being awaited.
        /// </summary>
        public async Task LoadAsync(IEnumerable<PointControleChantierViewModel> pointsControle)
        {
            PointsControle = new ObservableCollectionExtended<PointControleChantierViewModel>(pointsControle);

            foreach (PointControleChantierViewModel ptc in PointsControle)
            {
                await ptc.LoadAsync();
            }

            _ = Task.Run(async () =>
            {
                await SetCompletionAsync(PointsControle).NoSync();
            });
        }

        public void Unload()
        {
            foreach (PointControleChantierViewModel pointControleChantierVM in PointsControle)
            {
                pointControleChantierVM.Unload();
            }
        }

        /// <summary>
        /// Subscribed by PieceChantierViewModel to every point's StateChanged, so it runs on any
        /// point change in the piece, not only this sous-piece's own points.
        /// </summary>
        public async void CollectionHasChanged(object sender, StateChangedEventArgs e)
        {
            await SetCompletionAsync(PointsControle).NoSync();
        }
    }
}
