/*
 * Drives a four-level cascading picker (grid, piece, sub-piece, control point) and preselects the
 * entries that match a reserve. Setting a selection property starts, without awaiting, a reload of
 * the next level's list and a title refresh. Each reload then sets the next selection, so one
 * assignment to SelectedGrille ripples down to SelectedPointControle. LoadAsync fills the grids
 * and waits on a TaskCompletionSource that the SelectedPointControle setter completes. StartAsync
 * opens the selector and waits on a second source that is completed when IsPtcSelectorOpened goes
 * from true to false.
 */
using BatMobile.Referentiel.GrillesCotation.PointsControle;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.GrillesCotation.PointsControle
{
	public class PtcSelectorHelper : ObservableObject
	{
		private SelectorViewModel<Pieces.PieceChantier> _selectedPiece;
		private SelectorViewModel<Referentiel.GrillesCotation.SousPieces.SousPiece> _selectedSousPiece;
		private SelectorViewModel<PointControleChantier> _selectedPointControle;
		private SelectorViewModel<GrilleCotationChantierModel> _selectedGrille;
		private BienModel _bien;
		private ReserveGdcModel _reserve;

		public SelectorViewModel<GrilleCotationChantierModel> SelectedGrille
		{
			get { return _selectedGrille; }
			set
			{
				_selectedGrille = value;

				// Both tasks are discarded rather than awaited, so the setter returns before the
				// pieces and title are loaded, and the two run side by side.
				_ = UpdatePiecesAsync();
				_ = UpdateGrilleTitle();

				OnPropertyChanged(nameof(SelectedGrille));
			}
		}

		public SelectorViewModel<Pieces.PieceChantier> SelectedPiece
		{
			get { return _selectedPiece; }
			set
			{
				_selectedPiece = value;

				_ = UpdateSousPiecesAsync();
				_ = UpdatePieceTitle();

				OnPropertyChanged(nameof(SelectedPiece));
			}
		}

		public SelectorViewModel<Referentiel.GrillesCotation.SousPieces.SousPiece> SelectedSousPiece
		{
			get { return _selectedSousPiece; }
			set
			{
				_selectedSousPiece = value;

				_ = UpdatePointsControleAsync();
				_ = UpdateSousPieceTitle();

				OnPropertyChanged(nameof(SelectedSousPiece));
			}
		}

		public SelectorViewModel<PointControleChantier> SelectedPointControle
		{
			get { return _selectedPointControle; }
			set
			{
				_selectedPointControle = value;
				_ = UpdatePointControleTitle();

				OnPropertyChanged(nameof(SelectedPointControle));
				// This completes the wait in LoadAsync. TrySetResult is used because this setter
				// runs again on later selections, after the source has already completed, and
				// _tcsLoad is null before the first LoadAsync.
				_tcsLoad?.TrySetResult(true);
			}
		}

		public ObservableCollectionExtended<SelectorViewModel<GrilleCotationChantierModel>> Grilles { get; set; }
		public ObservableCollectionExtended<SelectorViewModel<Pieces.PieceChantier>> Pieces { get; set; }
		public ObservableCollectionExtended<SelectorViewModel<Referentiel.GrillesCotation.SousPieces.SousPiece>> SousPieces { get; set; }
		public ObservableCollectionExtended<SelectorViewModel<PointControleChantier>> PointsControle { get; set; }

		private string _grilleTitle;
		public string GrilleTitle
		{
			get => _grilleTitle;
			set
			{
				_grilleTitle = value;
				OnPropertyChanged(nameof(GrilleTitle));
			}
		}

		private string _pieceTitle;
		public string PieceTitle
		{
			get => _pieceTitle;
			set
			{
				_pieceTitle = value;
				OnPropertyChanged(nameof(PieceTitle));
			}
		}

		private string _sousPieceTitle;
		public string SousPieceTitle
		{
			get => _sousPieceTitle;
			set
			{
				_sousPieceTitle = value;
				OnPropertyChanged(nameof(SousPieceTitle));
			}
		}

		private string _pointControleTitle;
		public string PointControleTitle
		{
			get => _pointControleTitle;
			set
			{
				_pointControleTitle = value;
				OnPropertyChanged(nameof(PointControleTitle));
			}
		}

		private bool _isPtcSelectorOpened;
		public bool IsPtcSelectorOpened
		{
			get => _isPtcSelectorOpened;
			set
			{
				var old = _isPtcSelectorOpened;

				_isPtcSelectorOpened = value;
				OnPropertyChanged(nameof(IsPtcSelectorOpened));

				// Only a true-to-false transition completes the edition wait, so StartAsync must
				// have created _tcsEdition before the selector is closed.
				if (old && !value)
					_tcsEdition.SetResult(true);
			}
		}

		private TaskCompletionSource<bool> _tcsLoad;
		private TaskCompletionSource<bool> _tcsEdition;
		private int _currentSelectorIndex;
		private int _selectorIndexToMoveTo;
		private static readonly int LAST_INDEX = 3;

		public int CurrentSelectorIndex
		{
			get => _currentSelectorIndex;
			set
			{
				_currentSelectorIndex = value;

				OnPropertyChanged(nameof(CurrentSelectorIndex));
			}
		}

		public int SelectorIndexToMoveTo
		{
			get => _selectorIndexToMoveTo;
			set
			{
				_selectorIndexToMoveTo = value;

				OnPropertyChanged(nameof(SelectorIndexToMoveTo));
			}
		}

		public Command SelectorItemTappedCommand { get; set; }

		public PtcSelectorHelper()
		{
			Grilles = new ObservableCollectionExtended<SelectorViewModel<GrilleCotationChantierModel>>();
			Pieces = new ObservableCollectionExtended<SelectorViewModel<Pieces.PieceChantier>>();
			SousPieces = new ObservableCollectionExtended<SelectorViewModel<Referentiel.GrillesCotation.SousPieces.SousPiece>>();
			PointsControle = new ObservableCollectionExtended<SelectorViewModel<PointControleChantier>>();
			SelectorItemTappedCommand = new Command(SelectorItemTapped);
		}

		private void SelectorItemTapped(object obj)
		{
			// Tapping any item asks the view to advance one selector. The index is not clamped
			// here, so a tap at index 3 requests 4.
			SelectorIndexToMoveTo = CurrentSelectorIndex + 1;
		}

		private async Task UpdatePiecesAsync()
		{
			if (SelectedGrille?.Reference != null)
			{
				var pieces = await SelectedGrille.Reference.GetAllPiecesChantierAsync();
				Pieces.Clear();
				Pieces.AddRange(pieces.Select(p => new SelectorViewModel<Pieces.PieceChantier>(p.Nom, p)));

				// The piece is matched on the reserve's PieceChantierId. When nothing matches,
				// piece is null and SelectedPiece normally ends up null, which pushes nulls down
				// the rest of the chain.
				var piece = pieces.FirstOrDefault(p => p.Id == _reserve.PieceChantierId);
				SelectedPiece = Pieces.FirstOrDefault(g => g.Reference == piece);
			}
			else
			{
				SelectedPiece = null;
			}
		}

		private async Task UpdateSousPiecesAsync()
		{
			if (SelectedPiece?.Reference != null && SelectedGrille?.Reference != null)
			{
				// This yields a mapping from each sub-piece to its control points for the grid
				// that is currently selected.
				var sousPieceToPtcs = await SelectedPiece.Reference.GetPointsControleBySousPieceAsync(await SelectedGrille.Reference.GetGrilleAsync());
				SousPieces.Clear();
				SousPieces.AddRange(sousPieceToPtcs.Keys.Select(sp => new SelectorViewModel<Referentiel.GrillesCotation.SousPieces.SousPiece>(sp.Nom, sp)));

				// The first sub-piece whose list holds the reserve's PointControleId wins. When
				// none does, FirstOrDefault returns a default pair whose Key is null.
				var souspiece = sousPieceToPtcs.FirstOrDefault(kv => kv.Value.Any(ptc => ptc?.PointControleId == _reserve.PointControleId)).Key;

				if (souspiece != null)
				{
					SelectedSousPiece = SousPieces.FirstOrDefault(g => g.Reference == souspiece);
				}
				else
				{
					SelectedSousPiece = null;
				}
			}
			else
			{
				SelectedSousPiece = null;
			}
		}

		private async Task UpdatePointsControleAsync()
		{
			if (SelectedSousPiece?.Reference != null)
			{
				// Only SelectedSousPiece is checked, so SelectedPiece and SelectedGrille are
				// assumed set whenever a sub-piece is selected. The mapping is fetched again here
				// instead of being shared with UpdateSousPiecesAsync.
				var sousPieceToPtcs = await SelectedPiece.Reference.GetPointsControleBySousPieceAsync(await SelectedGrille.Reference.GetGrilleAsync());

				var ptcs = new List<SelectorViewModel<PointControleChantier>>();

				// The indexer assumes the refetched mapping uses keys equal to the sub-piece held
				// by the selection.
				foreach (var ptc in sousPieceToPtcs[SelectedSousPiece.Reference])
				{
					// Names are awaited one at a time, so the list order follows the mapping's
					// order for that sub-piece.
					ptcs.Add(new SelectorViewModel<PointControleChantier>((await ptc.GetPointControleAsync()).Nom, ptc));
				}

				// The collection is cleared and refilled only after every name has loaded, so the
				// view never shows a half-built list.
				PointsControle.Clear();
				PointsControle.AddRange(ptcs);
				SelectedPointControle = PointsControle.FirstOrDefault(ptc => ptc?.Reference?.PointControleId == _reserve.PointControleId);
			}
			else
			{
				SelectedPointControle = null;
			}
		}

		/// <summary>
		/// The grids are scanned in order and the first one whose pieces include the reserve's
		/// piece is returned. The result is null when no grid matches or when Grilles is empty.
		/// </summary>
		private async Task<GrilleCotationChantierModel> GetGrilleFromReserveAsync(ReserveGdcModel reserve)
		{
			foreach (var grille in Grilles)
			{
				if ((await grille.Reference.GetAllPiecesChantierAsync()).FirstOrDefault(p => p.Id == reserve.PieceChantierId) != null)
					return grille.Reference;
			}

			return null;
		}

		public async Task UpdateGrilleTitle()
		{
			if (SelectedGrille?.Reference != null)
			{
				var grille = await SelectedGrille.Reference.GetGrilleAsync();
				// The title is the label, a colon and the grid name. If the grid comes back null,
				// only the label and colon remain.
				GrilleTitle = Wording.Business.grilleCotation + Wording.Skeleton.colon + grille?.Nom;
			}
			else
			{
				GrilleTitle = Wording.Business.grilleCotation;
			}
		}

		public async Task UpdatePieceTitle()
		{
			if (SelectedGrille?.Reference != null)
			{
				var grille = await SelectedGrille.Reference.GetGrilleAsync();
				// The grid's PieceName serves as the label. There is no else branch, so with no
				// grid selected the previous title stays.
				PieceTitle = grille?.PieceName + Wording.Skeleton.colon + SelectedPiece?.Reference?.Nom;
			}
		}

		public async Task UpdateSousPieceTitle()
		{
			if (SelectedGrille?.Reference != null)
			{
				var grille = await SelectedGrille.Reference.GetGrilleAsync();
				// Like PieceTitle, this keeps its old value when no grid is selected, and it uses
				// the grid's ElementName as the label.
				SousPieceTitle = grille?.ElementName + Wording.Skeleton.colon + SelectedSousPiece?.Reference?.Nom;
			}
		}

		public async Task UpdatePointControleTitle()
		{
			if (SelectedPointControle?.Reference != null)
			{
				var ptc = await SelectedPointControle.Reference.GetPointControleAsync();
				PointControleTitle = Wording.Business.pointControle + Wording.Skeleton.colon + ptc?.Nom;
			}
			else
			{
				PointControleTitle = Wording.Business.pointControle;
			}
		}

		public async Task LoadAsync(ReserveGdcModel res, BienModel bien)
		{
			_reserve = res;
			_bien = bien;
			// A fresh source is created for every load, so the setter at the end of the chain
			// completes this call and not an earlier one.
			_tcsLoad = new TaskCompletionSource<bool>();
			var grilles = await _bien.GetAllGrillesChantierAsync();

			var sVM = new List<SelectorViewModel<GrilleCotationChantierModel>>();

			// The list is cleared before the awaits below and refilled in one step once every grid
			// name is known.
			Grilles.Clear();
			foreach (var grille in grilles)
			{
				sVM.Add(new SelectorViewModel<GrilleCotationChantierModel>((await grille.GetGrilleAsync()).Nom, grille));
			}

			Grilles.AddRange(sVM);

			// When the reserve has a control point, only the grid is set and the cascade does the
			// rest. Otherwise all four selections are cleared, and the last of them completes
			// _tcsLoad.
			if (_reserve.HasPointControle())
			{
				var grille = await GetGrilleFromReserveAsync(_reserve);
				SelectedGrille = Grilles.FirstOrDefault(g => g.Reference == grille);
			}
			else
			{
				SelectedGrille = null;
				SelectedPiece = null;
				SelectedSousPiece = null;
				SelectedPointControle = null;
			}

			// Every path through the chain ends by assigning SelectedPointControle, even when it
			// is null. For example, no matching grid gives SelectedGrille null, then piece,
			// sub-piece and control point null, which releases this await. Title refreshes are not
			// awaited, so they may finish later.
			await _tcsLoad.Task;
		}

		public async Task StartAsync()
		{
			_tcsEdition = new TaskCompletionSource<bool>();
			IsPtcSelectorOpened = true;
			// The selector jumps to its last level only when the reserve already has a control
			// point. Otherwise it opens at the current index.
			if (!string.IsNullOrEmpty(_reserve.PointControleId))
			{
				await Task.Delay(50);
				SelectorIndexToMoveTo = LAST_INDEX;
			}

			// This returns only after IsPtcSelectorOpened is set back to false.
			await _tcsEdition.Task;
		}
	}

	/// <summary>
	/// Pairs a display title with the object it stands for. Reference is fixed at construction,
	/// while Title raises change notifications. The helper compares References with == to find the
	/// entry to preselect.
	/// </summary>
	public class SelectorViewModel<T> : ObservableObject
	{
		private string _title;
		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				OnPropertyChanged(nameof(Title));
			}
		}

		public T Reference { get; private set; }

		public SelectorViewModel(string title, T reference)
		{
			Title = title;
			Reference = reference;
		}
	}
}
