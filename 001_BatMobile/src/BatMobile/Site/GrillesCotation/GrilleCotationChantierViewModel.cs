/*
 * Drives a screen for one GrilleCotationChantierModel: it loads the grid's pieces, each with its
 * sous-pieces and control points, and lets the user pick a piece and a sous-piece to narrow what
 * is shown. LoadAsync must run first. It sets the write permission, builds one view model per
 * piece sorted by Nom, loads each one, and inserts an aggregate piece holding every distinct
 * control point at index 0. It then restores the last selection saved in NavigationBackup. Each
 * selection change rebuilds the flat ListElements list, saves the new selection, and refreshes the
 * three "all" flags, which the bulk command uses to set or reset conformity.
 */
using BatMobile.Modules;
using BatMobile.Referentiel.GrillesCotation;
using BatMobile.Site.GrillesCotation.Navigation;
using BatMobile.Site.GrillesCotation.Pieces;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Utils;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.GrillesCotation
{
    /// <summary>
    /// Selection goes piece first, then sous-piece. Every change ends in UpdateListElements, which
    /// reads the current display state, so that state must be set before the rebuild.
    /// </summary>
    public class GrilleCotationChantierViewModel : ObservableObject
    {
        private string _nom;
        private string _pieceName;
        private string _elementName;
        private string _completion;

        private bool _isNotReadOnly;

        private int _filtersCounter;

        private ModuleContext _moduleContext;

        /// <summary>
        /// Holds the last result AreAllPointsControle computed for each value. SetAllPointsControle
        /// reads it back.
        /// </summary>
        private bool _conformeAll = false;
        private bool _nonconformeAll = false;
        private bool _sansobjetAll = false;

        /// <summary>
        /// Stores the last chosen piece and sous-piece for each grid id, so a reopened grid can
        /// restore them.
        /// </summary>
        protected NavigationBackup _navigationBackup;

        protected Command<PointControleChantierViewModel> _addItemCommand;
        protected Command<LinkItemAction> _linkReserveCommand;

        /// <summary>
        /// SetSelectedPieceChantier writes this field directly. That skips the setter's equality
        /// check and its FiltersCounter update.
        /// </summary>
        protected PieceChantierViewModel _selectedPieceChantier;
        protected SousPieceViewModel _selectedSousPieceChantier;

        #region Properties

        public SiteModel Chantier { get; protected set; }
        public GrilleCotationChantierModel GrilleChantier { get; protected set; }

        public string Nom
        {
            get
            {
                return _nom;
            }
            set
            {
                _nom = value;
                OnPropertyChanged(nameof(Nom));
            }
        }

        public string Completion
        {
            get
            {
                return _completion;
            }
            set
            {
                _completion = value;
                OnPropertyChanged(nameof(Completion));
            }
        }

        public string PieceName
        {
            get
            {
                return _pieceName;
            }
            set
            {
                _pieceName = value;
                OnPropertyChanged(nameof(PieceName));
            }
        }

        public string ElementName
        {
            get
            {
                return _elementName;
            }
            set
            {
                _elementName = value;
                OnPropertyChanged(nameof(ElementName));
            }
        }

        public ObservableCollectionExtended<PieceChantierViewModel> PiecesChantier { get; protected set; }

        /// <summary>
        /// Returns a new list on every read. With no selection, or a selected piece whose
        /// PieceChantier is null, it returns every entry except index 0, the slot LoadAsync fills
        /// with the aggregate. Example: PiecesChantier = [aggregate, A, B] gives [A, B] when
        /// nothing is selected and [B] when B is selected.
        /// </summary>
        public List<PieceChantierViewModel> DisplayedPiecesChantier
        {
            get
            {
                if (SelectedPieceChantier == null || SelectedPieceChantier.PieceChantier == null)
                {
                    return new List<PieceChantierViewModel>(PiecesChantier.Skip(1));
                }

                return new List<PieceChantierViewModel>() { SelectedPieceChantier };
            }
        }

        /*
         * Element of the list : either 
         * Either a PieceChantierViewModel or a SousPieceViewModel 
         * or a PointControleChantierViewModel.
         **/
        public ObservableCollectionExtended<object> ListElements { get; set; }

        public bool ShowFiltersCounter => FiltersCounter > 0;
        public int FiltersCounter
        {
            get
            {
                return _filtersCounter;
            }
            set
            {
                _filtersCounter = value;
                OnPropertyChanged(nameof(FiltersCounter));
                OnPropertyChanged(nameof(ShowFiltersCounter));
            }
        }
        public PieceChantierViewModel SelectedPieceChantier
        {
            get { return _selectedPieceChantier; }
            set
            {
                if (_selectedPieceChantier != value)
                {
                    SetSelectedPieceChantier(value);

                    // The counter is 0 when the piece Id is null, 1 when only the piece Id is set,
                    // and 2 when the sous-piece Id is also set. SetSelectedPieceChantier also sets
                    // SelectedSousPieceChantier, whose setter writes the counter, but this later
                    // assignment wins.
                    FiltersCounter =
                        SelectedPieceChantier.Id != null
                            ? SelectedSousPieceChantier?.Id != null
                            ? 2
                            : 1
                        : 0;
                }
            }
        }
        public SousPieceViewModel SelectedSousPieceChantier
        {
            get { return _selectedSousPieceChantier; }
            set
            {
                if (value != _selectedSousPieceChantier)
                {
                    _selectedSousPieceChantier = value;

                    OnPropertyChanged(nameof(SelectedSousPieceChantier));

                    // A sous-piece with a real SousPiece limits the piece's displayed sous-pieces
                    // to itself; anything else shows them all again. This must happen before
                    // UpdateListElements, because the rebuild reads DisplayedSousPiecesChantier.
                    if (SelectedSousPieceChantier?.SousPiece != null)
                    {
                        SelectedPieceChantier.UpdateDisplayedSousPieces(
                            _selectedSousPieceChantier);
                    }
                    else
                    {
                        SelectedPieceChantier.ResetDisplayedSousPieces();
                    }

                    UpdateListElements();

                    // Saves the sous-piece per IdGrille, or clears it when the selection is null.
                    // SetSelectedPieceChantier reads this value back when a piece is chosen.
                    if (value != null)
                    {
                        _navigationBackup.SetLastSousPiece(
                            GrilleChantier.IdGrille, SelectedSousPieceChantier.Id);
                    }
                    else
                    {
                        _navigationBackup.SetLastSousPiece(GrilleChantier.IdGrille, null);
                    }

                    // The three flags depend on which sous-pieces are displayed, so they are
                    // re-notified after every change.
                    OnPropertyChanged(nameof(ConformeAll));
                    OnPropertyChanged(nameof(NonConformeAll));
                    OnPropertyChanged(nameof(SansObjetAll));

                    // The order of checks here is the reverse of the piece setter. A null
                    // sous-piece Id gives 0 whatever the piece is. Otherwise it gives 2 when the
                    // piece Id is set, else 1.
                    FiltersCounter = _selectedSousPieceChantier?.Id != null
                        ? SelectedPieceChantier.Id != null
                            ? 2
                            : 1
                        : 0;
                }
            }
        }

        public bool IsNotReadOnly

        {
            get { return _isNotReadOnly; }
            set
            {
                _isNotReadOnly = value;
                OnPropertyChanged(nameof(IsNotReadOnly));

                // The bulk command's CanExecute reads IsNotReadOnly, so it must be re-evaluated.
                // The ?. covers the case where no command has been assigned yet.
                CheckAllSelectedPointsControle?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// These flags have no backing field. Each read walks the displayed points again and also
        /// updates the cached fields as a side effect.
        /// </summary>
        public bool ConformeAll
        {
            get { return AreAllPointsControle(ConformeValue.Conforme); }
        }
        public bool NonConformeAll
        {
            get { return AreAllPointsControle(ConformeValue.NonConforme); }
        }
        public bool SansObjetAll
        {
            get { return AreAllPointsControle(ConformeValue.SansObjet); }
        }

        public Command<ConformeValue> CheckAllSelectedPointsControle
        {
            get; set;
        }

        #endregion

        #region Constructor & Init

        public GrilleCotationChantierViewModel(SiteModel chantier, string nom, GrilleCotationChantierModel grilleChantier,
            ModuleContext moduleContext,
            NavigationBackup navigationBackup,
            Command<PointControleChantierViewModel> addItemCommand,
            Command<LinkItemAction> linkReserveCommand)
        {
            Chantier = chantier;
            Nom = nom;
            GrilleChantier = grilleChantier;
            _moduleContext = moduleContext;
            _navigationBackup = navigationBackup;
            _addItemCommand = addItemCommand;
            _linkReserveCommand = linkReserveCommand;

            PiecesChantier = new ObservableCollectionExtended<PieceChantierViewModel>();
            ListElements = new ObservableCollectionExtended<object>();

            // Runs the set-or-reset logic of SetAllPointsControle. It can only run while
            // IsNotReadOnly is true.
            CheckAllSelectedPointsControle = new Command<ConformeValue>(
                async conformeVal => await SetAllPointsControle(conformeVal), c => IsNotReadOnly);

        }

        #endregion

        #region Pieces

        /// <summary>
        /// Subscribes to CompletionChanged, so a change in any piece refreshes the "all" flags and
        /// the grid completion.
        /// </summary>
        protected PieceChantierViewModel CreatePieceChantierViewModel(PieceChantier piece)
        {
            var vm = new PieceChantierViewModel(Chantier, piece, _moduleContext);
            vm.CompletionChanged += OnPieceCompletionChanged;

            return vm;
        }

        protected async Task<string> ComputeCompletionAsync(GrilleCotationChantierModel grille)
        {
            var advancementGrille = await grille.GetAdvancementRatioAsync();

            return advancementGrille != Wording.Business.sansObjet
                ? $"{Convert.ToDouble(advancementGrille) * 100:0.0}%"
                : advancementGrille;
        }

        /// <summary>
        /// The three notifications are raised right away. Completion is set only after the
        /// recomputation finishes.
        /// </summary>
        protected async void OnPieceCompletionChanged()
        {
            OnPropertyChanged(nameof(ConformeAll));
            OnPropertyChanged(nameof(NonConformeAll));
            OnPropertyChanged(nameof(SansObjetAll));
            Completion = await ComputeCompletionAsync(GrilleChantier);
        }

        #endregion

        /// <summary>
        /// Selection runs in a fixed order. The field is set and notified, the list is rebuilt, and
        /// a sous-piece is chosen; that choice rebuilds the list again when it differs. Then the
        /// piece is saved for the grid and the flags are notified. Unlike the property setter, this
        /// method runs even when the value does not change and never touches FiltersCounter.
        /// </summary>
        public void SetSelectedPieceChantier(PieceChantierViewModel value)
        {
            _selectedPieceChantier = value;
            OnPropertyChanged(nameof(SelectedPieceChantier));

            UpdateListElements();

            if (_selectedPieceChantier != null
                && _selectedPieceChantier.SousPiecesChantier.Count > 0)
            {
                var lastSousPieceId = _navigationBackup.GetLastSousPiece(
                    GrilleChantier.IdGrille);
                // The saved sous-piece is restored only if its id is non-empty and still exists in
                // this piece. Example: saved id "X" among [W, X] selects X; a stale id selects W,
                // the first.
                if (!string.IsNullOrEmpty(lastSousPieceId)
                    && SelectedPieceChantier.SousPiecesChantier.Any(
                        sousPiece => string.Equals(sousPiece.Id, lastSousPieceId)))
                {
                    SelectedSousPieceChantier = _selectedPieceChantier
                        .SousPiecesChantier
                        .FirstOrDefault(sousPiece => string.Equals(sousPiece.Id, lastSousPieceId));
                }
                else
                {
                    SelectedSousPieceChantier = _selectedPieceChantier
                        .SousPiecesChantier.First();
                }
            }
            else
            {
                SelectedSousPieceChantier = null;
            }

            // Saved per IdGrille so that LoadAsync can reselect the piece next time.
            if (SelectedPieceChantier != null)
            {
                _navigationBackup.SetLastPiece(GrilleChantier.IdGrille, SelectedPieceChantier.Id);
            }

            OnPropertyChanged(nameof(ConformeAll));
            OnPropertyChanged(nameof(NonConformeAll));
            OnPropertyChanged(nameof(SansObjetAll));
        }

        #region Displaying
        /// <summary>
        /// The steps depend on each other. Permission and grid labels come first. Then the pieces
        /// are built and loaded, the aggregate is inserted, the saved piece is restored, and
        /// completion is started without waiting for it.
        /// </summary>
        public async Task LoadAsync(ObservableCollection<ReserveGdc.ReserveGdcItemViewModel> reserves)
        {
            // Set the readonly/write mode
            IsNotReadOnly = await BatMobile.SkeletonImpl.Users.PermissionsController
                .CanModifyReserveAsync(Chantier, ApplicationModule.GDC, _moduleContext);

            var grilleRef = await GrilleChantier.GetGrilleAsync();
            PieceName = grilleRef.PieceName;
            ElementName = grilleRef.ElementName;

            // Both lists are filled inside Task.Run. PiecesChantier is only changed after that
            // work is awaited.
            var piecesC = new List<PieceChantierViewModel>();
            var ptcsC = new List<PointControleChantierViewModel>();
            await Task.Run(async () =>
            {
                // Create the list of piecesChantier
                var piecesChantier = await GrilleChantier.GetAllPiecesChantierAsync();
                piecesC.AddRange(piecesChantier
                    .OrderBy(pieceChantier => pieceChantier.Nom)
                    .Select(piece => CreatePieceChantierViewModel(piece)));
            });

            // Add them into the collection
            PiecesChantier.Clear();
            PiecesChantier.AddRange(piecesC);

            // Pieces are loaded one at a time, in Nom order. The aggregate inserted below is not
            // in piecesC, so it is never loaded here.
            foreach (var pVM in piecesC)
            {
                await pVM.LoadAsync(GrilleChantier, reserves, _addItemCommand, _linkReserveCommand);
            }

            // Flattens every sous-piece's control points across all pieces. Distinct drops repeats
            // under the type's equality.
            ptcsC.AddRange(piecesC
                .Select(piece => piece.SousPiecesChantier)
                .SelectMany(sousPiece => sousPiece)
                .Select(sousPiece => sousPiece.PointsControle)
                .SelectMany(points => points)
                .Distinct());

            // Index 0 becomes the aggregate piece built from the collected points.
            // DisplayedPiecesChantier's Skip(1) depends on this position.
            PiecesChantier.Insert(0, new PieceChantierViewModel(Chantier, _moduleContext, ptcsC));

            var hasFoundPiece = false;
            // Setting SelectedPieceChantier from here runs the full setter path: list rebuild,
            // sous-piece restore and FiltersCounter.
            var lastPieceId = _navigationBackup.GetLastPiece(grilleRef.Id);

            if (!string.IsNullOrWhiteSpace(lastPieceId))
            {
                foreach (var piece in PiecesChantier)
                {
                    if (string.Equals(piece.Id, lastPieceId))
                    {
                        SelectedPieceChantier = piece;
                        hasFoundPiece = true;
                        break;
                    }
                }
            }

            // With no saved piece, or a saved id no longer present, the first entry is selected,
            // which is the aggregate inserted above.
            if (!hasFoundPiece)
            {
                if (PiecesChantier.Count() > 0)
                {
                    SelectedPieceChantier = PiecesChantier.First();
                }
                else
                {
                    SelectedPieceChantier = null;
                }
            }

            // The completion task is discarded. LoadAsync returns before Completion is set.
            var _ = Task.Run(async () =>
            {
                // Compute completion them
                Completion = await ComputeCompletionAsync(GrilleChantier);
            });
        }

        /// <summary>
        /// Builds the flat list in order: each displayed piece, then each of its displayed
        /// sous-pieces, each followed by its control points. Example: piece A with S1 (p1, p2) and
        /// S2 (p3) gives [A, S1, p1, p2, S2, p3]. Items are collected in a local list and added in
        /// a single AddRange.
        /// </summary>
        public void UpdateListElements()
        {
            ListElements.Clear();

            var list = new List<object>();
            foreach (var piece in DisplayedPiecesChantier)
            {
                list.Add(piece);

                // When the selection has no real PieceChantier, every piece is reset to show all
                // its sous-pieces before they are listed.
                if (SelectedPieceChantier.PieceChantier == null)
                    piece.ResetDisplayedSousPieces();

                foreach (var sousPiece in piece.DisplayedSousPiecesChantier)
                {
                    list.Add(sousPiece);
                    list.AddRange(sousPiece.PointsControle);
                }
            }
            ListElements.AddRange(list);
        }

        /// <summary>
        /// Walks PiecesChantier including the aggregate at index 0, so points it shares with real
        /// pieces are collapsed by Distinct. The result is materialized with ToList.
        /// </summary>
        public IEnumerable<PointControleChantierViewModel> GetAllPointControle()
        {
            return PiecesChantier.Select(piece => piece.SousPiecesChantier)
                .SelectMany(sousPiece => sousPiece)
                .Select(sousPiece => sousPiece.PointsControle)
                .SelectMany(points => points)
                .Distinct().ToList();
        }

        #endregion

        /// <summary>
        /// Passes the unload on to every piece, including the aggregate.
        /// </summary>
        public void Unload()
        {
            foreach (var pieceChantier in PiecesChantier)
            {
                pieceChantier.Unload();
            }
        }

        /// <summary>
        /// Only the displayed pieces and sous-pieces are checked. All is true on an empty sequence,
        /// so with no displayed points all three flags read true.
        /// </summary>
        public bool AreAllPointsControle(ConformeValue value)
        {
            var _allPtc = DisplayedPiecesChantier
                .All(piece => piece.DisplayedSousPiecesChantier
                    .All(sousPiece => sousPiece.PointsControle
                        .All(ptc => ptc.ConformeVal == value)));

            // Only the cache field for the requested value is updated; the other two keep their
            // previous results.
            _conformeAll = value == ConformeValue.Conforme ? _allPtc : _conformeAll;
            _nonconformeAll = value == ConformeValue.NonConforme ? _allPtc : _nonconformeAll;
            _sansobjetAll = value == ConformeValue.SansObjet ? _allPtc : _sansobjetAll;

            return _allPtc;
        }

        /// <summary>
        /// Works as a toggle. If every displayed point already has the value, finalValue is null
        /// and the points are reset; otherwise they are set to the value. Example: all points
        /// Conforme plus a press on Conforme resets them; one NonConforme point means they are all
        /// set to Conforme.
        /// </summary>
        public async Task SetAllPointsControle(ConformeValue value)
        {
            var state = false;
            var message = string.Empty;

            var finalValue = !AreAllPointsControle(value) ? (ConformeValue?)value : null;

            switch (finalValue)
            {
                case ConformeValue.Conforme:
                    state = _conformeAll;
                    message = String.Format(Wording.Business.checkConformeAllConfirmation, Wording.Business.conforme);
                    break;

                case ConformeValue.NonConforme:
                    state = _nonconformeAll;
                    message = String.Format(Wording.Business.checkConformeAllConfirmation, Wording.Business.nonConforme);
                    break;

                case ConformeValue.SansObjet:
                    state = _sansobjetAll;
                    message = String.Format(Wording.Business.checkConformeAllConfirmation, Wording.Business.sansObjet);
                    break;

                case null:
                    state = false;
                    message = Wording.Business.checkResetConformeAllConfirmation;
                    break;
            }

            // For a non-null finalValue, AreAllPointsControle has just stored false in the
            // matching cache field. The null case sets false explicitly. So state is false in
            // every branch and the confirmation is always asked.
            if (!state)
            {
                var result = await Messager.MessageAsync(Wording.Business.checkConformeAllConfirmationTitle,
                    message, Wording.Skeleton.ok, Wording.Skeleton.cancel);

                if (result)
                {
                    // The loops iterate over ToList copies taken before any point is changed by
                    // SetConformite.
                    foreach (var piece in DisplayedPiecesChantier.ToList())
                    {
                        foreach (var sousP in piece.DisplayedSousPiecesChantier.ToList())
                        {
                            foreach (var ptc in sousP.PointsControle.ToList())
                                ptc.SetConformite(finalValue);
                        }
                    }
                }
            }
        }

        #region Save

        /// <summary>
        /// IsDefaultAsync(true) decides whether anything is written. A default grid is never saved.
        /// </summary>
        public async Task SaveAsync()
        {
            var defaultGrille = await GrilleChantier.IsDefaultAsync(true);

            if (!defaultGrille)
            {
                await GrilleChantier.Save();
            }
        }

        /// <summary>
        /// Delegates the local cleanup to the grid model.
        /// </summary>
        public async Task CleanLocalIfNecessaryAsync()
        {
            await GrilleChantier.CleanLocalIfNecessaryAsync().NoSync();
        }

        #endregion
    }
}
