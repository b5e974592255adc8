/*
 * Drives the popups that edit the pieces composing one chantier grid. LoadAsync fills Pieces with
 * the grid's catalogue items and PiecesCompos with the chantier's stored PieceChantier entries,
 * each sorted by name. The selector popup lists catalogue pieces. Picking one builds a new
 * PieceChantier, keeps it in NewPieceChantier and opens the editor popup. Validating either
 * renames an existing entry or adds the new one to the grid, and validation or deletion marks the
 * view model as modified. When the composition popup closes, the caller's refresh callback runs
 * only if something was changed.
 */
using BatMobile;
using BatMobile.Referentiel.GrillesCotation;
using BatMobile.Referentiel.GrillesCotation.Pieces;
using BatMobile.Services;
using BatMobile.Site.GrillesCotation;
using BatMobile.Site.GrillesCotation.Composition;
using BatMobile.Site.GrillesCotation.Pieces;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Wording;
using Rg.Plugins.Popup.Extensions;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.GrillesCotation.Composition
{
    public class GrillePieceCompositionViewModel : ObservableObject
    {
        private string _nom;
        /// <summary>
        /// Callback given by the caller. ClosePieceCompositionAsync runs it after closing the
        /// popup, and skips it when it is null.
        /// </summary>
        private Func<Task> _refreshGrilleAction;
        public SiteModel Chantier { get; protected set; }
        public GrilleCotationChantierModel GrilleChantier { get; protected set; }

        public string Nom
        {
            get => _nom;
            set
            {
                _nom = value;
                OnPropertyChanged(nameof(Nom));
            }
        }

        public ObservableCollectionExtended<PieceViewModel> Pieces { get; set; }
        public ObservableCollectionExtended<PiecesCompositionViewModel> PiecesCompos { get; set; }

        /// <summary>
        /// Holds the entry being created between CreatePieceCompositionAsync and its validation. It
        /// is not in PiecesCompos yet, and it is reset to null once it has been added.
        /// </summary>
        public PiecesCompositionViewModel NewPieceChantier { get; set; }

        /// <summary>
        /// Set by validation and deletion and never cleared in this class. It decides whether
        /// closing triggers the refresh callback.
        /// </summary>
        private bool _isModified = false;

        public GrillePieceCompositionViewModel(SiteModel site, GrilleCotationChantierModel grille, Func<Task> refreshGrilleAction)
        {
            this.Chantier = site;
            this.GrilleChantier = grille;
            _refreshGrilleAction = refreshGrilleAction;

            this.Pieces = new ObservableCollectionExtended<PieceViewModel>();
            this.PiecesCompos = new ObservableCollectionExtended<PiecesCompositionViewModel>();

            this.OpenPieceCompositionEditorCommand = new MutexAsyncCommand<object>(OpenPieceCompositionEditor);
            this.DeletePieceCompositionCommand = new MutexAsyncCommand<PiecesCompositionViewModel>(DeletePieceCompositionAsync);
            this.ValidatePieceCompositionCommand = new MutexAsyncCommand<PiecesCompositionViewModel>(ValidatePieceCompositionAsync);
            this.CreatePieceCompositionCommand = new MutexAsyncCommand<object>(CreatePieceCompositionAsync);
            this.OpenPieceSelectorCommand = new MutexAsyncCommand(OpenPieceSelectorAsync);
            this.ClosePieceCompositionCommand = new MutexAsyncCommand(ClosePieceCompositionAsync);
        }

        public MutexAsyncCommand<object> OpenPieceCompositionEditorCommand { get; set; }
        public MutexAsyncCommand OpenPieceSelectorCommand { get; set; }
        public MutexAsyncCommand<PiecesCompositionViewModel> DeletePieceCompositionCommand { get; set; }
        public MutexAsyncCommand<object> CreatePieceCompositionCommand { get; set; }
        public MutexAsyncCommand<PiecesCompositionViewModel> ValidatePieceCompositionCommand { get; set; }
        public MutexAsyncCommand ClosePieceCompositionCommand { get; set; }

        private async Task OpenPieceSelectorAsync()
        {
            await DisplayPopupService.Instance.PushPopupAsync(new PieceCompositionSelector(this));
        }

        private async Task CreatePieceCompositionAsync(object p)
        {
            if (p is PieceViewModel pVM)
            {
                var grille = await this.GrilleChantier.GetGrilleAsync();
                // The new PieceChantier takes the chantier id, a fresh id from IdFactory, the
                // grid's IdBien, the grid id and the chosen catalogue piece id.
                var pieceChantier = new PieceChantier(this.Chantier.Id, IdFactory.CreateId(typeof(PieceChantier)), this.GrilleChantier.IdBien, grille.Id, pVM.Piece.Id);
                // The helper gets the PieceChantier of every current entry, along with the new one
                // whose default name it sets.
                await PieceChantierDefaultNameHelper.SetPieceChantierName(pieceChantier, PiecesCompos.Select((item) => item.PieceChantier));

                // Built with true, while entries loaded by LoadAsync are built with false.
                NewPieceChantier = new PiecesCompositionViewModel(pieceChantier, ValidatePieceCompositionCommand, DeletePieceCompositionCommand, true);
                await NewPieceChantier.LoadAsync();
                await OpenPieceCompositionEditor(NewPieceChantier);
            }
        }

        private async Task ValidatePieceCompositionAsync(PiecesCompositionViewModel pVM)
        {
            var pieces = await GrilleChantier.GetAllPiecesChantierAsync();

            // Uniqueness check: the edited name is compared with every stored PieceChantier name
            // using string.Equals, which is ordinal and case-sensitive. For example, "Salon"
            // blocks "Salon" but not "salon".
            if (!pieces.Any((pieceChantier) => string.Equals(pieceChantier.Nom, pVM.EditedName)))
            {
                _isModified = true;

                // Existing entry: commit the name, save its PieceChantier and close only the
                // editor popup.
                if (PiecesCompos.Contains(pVM))
                {
                    pVM.ValidateEditedName();
                    await pVM.PieceChantier.Save();

                    await AppViewModel.Instance.Nav.Navigation.PopPopupAsync();
                }
                else if (NewPieceChantier == pVM)
                {
                    pVM.ValidateEditedName();

                    // New entry: add it to the grid, wrap it in a fresh view model for the list,
                    // then save the piece before the grid.
                    await GrilleChantier.AddPieceChantierToCompositionAsync(NewPieceChantier.PieceChantier);
                    var pieceCompoVM = new PiecesCompositionViewModel(NewPieceChantier);
                    PiecesCompos.Add(pieceCompoVM);
                    await pieceCompoVM.LoadAsync();
                    await NewPieceChantier.PieceChantier.Save();
                    await GrilleChantier.Save();
                    NewPieceChantier = null;

                    // Two pops close the editor and then the selector beneath it, since the editor
                    // was opened from the selector's choice.
                    await AppViewModel.Instance.Nav.Navigation.PopPopupAsync();
                    await AppViewModel.Instance.Nav.Navigation.PopPopupAsync();
                }
            }
            else
            {
                // Duplicate name: show an error and leave the editor open, with nothing saved.
                await Messager.MessageAsync(Business.wrongNameTitle, Business.wrongNameError, Wording.Skeleton.ok);
            }
        }

        private async Task DeletePieceCompositionAsync(PiecesCompositionViewModel pVM)
        {
            if (PiecesCompos.Contains(pVM))
            {
                // Asks for confirmation first. Answering no leaves the list and the grid
                // unchanged.
                var result = await Messager.MessageAsync(Wording.Skeleton.confirm, Business.confirmElementDelete, Wording.Skeleton.yes, Wording.Skeleton.no);
                if (result)
                {
                    _isModified = true;

                    // The entry leaves the visible list before it is removed from the grid and the
                    // grid is saved.
                    PiecesCompos.Remove(pVM);
                    await GrilleChantier.RemovePieceChantierAsync(pVM.PieceChantier);
                    await GrilleChantier.Save();

                    // Closes the editor popup the delete was started from.
                    await AppViewModel.Instance.Nav.Navigation.PopPopupAsync();
                }
            }
        }

        private async Task OpenPieceCompositionEditor(object obj)
        {
            if (obj is PiecesCompositionViewModel pVM)
            {
                // The edited name is reset before the editor is pushed.
                pVM.ResetEditedName();
                await DisplayPopupService.Instance.PushPopupAsync(new PieceCompositionEditor(pVM));
            }
        }

        public async Task ClosePieceCompositionAsync()
        {
            // The composition popup is closed before any refresh runs.
            await AppViewModel.Instance.Nav.Navigation.PopPopupAsync();

            if (_isModified && _refreshGrilleAction != null)
            {
                await _refreshGrilleAction();
            }
        }

        public async Task LoadAsync(CancellationToken ct = default)
        {
            var grille = await GrilleChantier.GetGrilleAsync();
            this.Nom = grille.Nom;

            // Catalogue items from the grid, wrapped and ordered by Piece.Nom.
            var pieces = (await grille.GetItemsAsync())
                .Select((p) => new PieceViewModel(p))
                .OrderBy(x => x.Piece.Nom)
                .ToList();
            this.Pieces.AddRange(pieces);

            // Stored entries for this grid, built with false and ordered by their Nom.
            var piecesChantier = (await GrilleChantier.GetAllPiecesChantierAsync())
                .Select((p) => new PiecesCompositionViewModel(p, ValidatePieceCompositionCommand, DeletePieceCompositionCommand, false))
                .OrderBy(x => x.Nom)
                .ToList();
            this.PiecesCompos.AddRange(piecesChantier);

            // Each entry's LoadAsync runs one after another inside a thread-pool task. LoadAsync
            // finishes only when all of them are done.
            await Task.Run(async () =>
            {
                foreach (var piece in this.PiecesCompos)
                {
                    await piece.LoadAsync();
                }
            });
        }
    }
}
