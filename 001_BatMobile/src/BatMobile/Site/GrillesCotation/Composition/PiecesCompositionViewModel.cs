/*
 * View model for editing the name of one site piece (PieceChantier) and showing the reference
 * Piece it points to. EditedName holds a pending name that falls back to Nom. ValidateEditedName
 * writes the pending name to PieceChantier, and ResetEditedName discards it. IsModified and
 * IsDefault are worked out from that comparison plus the new-piece flag. LoadAsync must be called
 * to fill Piece.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Referentiel.GrillesCotation.Pieces;
using BatMobile.Site.GrillesCotation.Pieces;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.GrillesCotation.Composition
{
    public class PiecesCompositionViewModel : ObservableObject
    {
        protected string PieceId => Piece?.Id;
        public PieceChantier PieceChantier { get; protected set; }

        private string _editedName;
        private bool _newPiece;
        protected string _nom;

        /// <summary>
        /// Reads through to PieceChantier when one is set, otherwise to _nom; the setter writes
        /// both.
        /// </summary>
        public string Nom { get { return PieceChantier != null ? PieceChantier.Nom : _nom; } set { if (PieceChantier != null) { PieceChantier.Nom = value; } _nom = value; OnPropertyChanged("Nom"); } }

        /// <summary>
        /// Raises IsModified and IsDefault as well, since both are computed from EditedName.
        /// </summary>
        public string EditedName { get { return _editedName ?? Nom; } set { _editedName = value; OnPropertyChanged("EditedName"); OnPropertyChanged("IsModified"); OnPropertyChanged("IsDefault"); } }

        protected Piece _piece;
        public string PieceReferencePresentation { get => Piece?.Nom ?? ""; }
        /// <summary>
        /// A new piece counts as modified even when the names match. With no pending edit,
        /// EditedName equals Nom, so this is false unless the flag is set.
        /// </summary>
        public bool IsModified { get => EditedName != Nom || _newPiece; }
        public bool IsDefault { get => !IsModified; }
        public bool IsEditedPiece { get => !_newPiece; }

        public Piece Piece
        {
            get
            {
                return _piece;
            }
            set
            {
                _piece = value;
                OnPropertyChanged("Piece");
                OnPropertyChanged("PieceReferencePresentation");
            }
        }

        public MutexAsyncCommand<PiecesCompositionViewModel> ValidatePieceChantierCommand { get; set; }
        public MutexAsyncCommand<PiecesCompositionViewModel> RemovePieceChantierCommand { get; set; }

        public PiecesCompositionViewModel(PieceChantier pieceChantier, MutexAsyncCommand<PiecesCompositionViewModel> validate, MutexAsyncCommand<PiecesCompositionViewModel> delete, bool newPiece = false)
        {
            _newPiece = newPiece;
            PieceChantier = pieceChantier;
            // PieceChantier must be non-null here; the Nom setter writes the same name back onto
            // it.
            Nom = PieceChantier.Nom;
            ValidatePieceChantierCommand = validate;
            RemovePieceChantierCommand = delete;
        }

        /// <summary>
        /// Shares the same PieceChantier and commands. _newPiece, the pending name and Piece are
        /// not copied.
        /// </summary>
        public PiecesCompositionViewModel(PiecesCompositionViewModel vm)
        {
            PieceChantier = vm.PieceChantier;
            Nom = PieceChantier.Nom;
            ValidatePieceChantierCommand = vm.ValidatePieceChantierCommand;
            RemovePieceChantierCommand = vm.RemovePieceChantierCommand;
        }

        public async Task LoadAsync()
        {
            if (PieceChantier != null)
            {
                Piece = await PieceChantier.GetPieceAsync();
            }
        }

        public void ValidateEditedName()
        {
            // _editedName stays set, so EditedName keeps this value even if Nom later changes.
            // Only Nom is raised here.
            PieceChantier.Nom = EditedName;
            OnPropertyChanged("Nom");
        }

        public void ResetEditedName()
        {
            // Clearing the pending name makes EditedName fall back to Nom.
            EditedName = null;
        }
    }
}
