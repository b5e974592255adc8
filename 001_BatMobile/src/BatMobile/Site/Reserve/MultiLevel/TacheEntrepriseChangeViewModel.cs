/*
 * Shows a popup in which the user picks a lot and an entreprise for a reserve.
 * LaunchNewTacheEntrepriseChangeAsync fills the list view model, pushes the popup and awaits a
 * TaskCompletionSource. ValidateChangeAsync or CloseAsync later completes that source with a
 * (Saved, tache, entreprise) tuple. _tcs and _popup are set only by the launch, so both commands
 * depend on it having run first.
 */
using BatMobile.Services;
using BatMobile.Site.Assignation;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.ViewModels;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.MultiLevel
{
	public class TacheEntrepriseChangeViewModel
	{
		/// <summary>
		/// Replaced on each launch; TrySetResult lets only the first completion count.
		/// </summary>
		private TaskCompletionSource<(bool Saved, ITacheChantier tache, EntrepriseModel entreprise)> _tcs;
		private Rg.Plugins.Popup.Pages.PopupPage _popup;

		public ListEntreprisesLotsReserveViewModel ListELRVM { get; set; }

		public MutexAsyncCommand ValidateChangeCommand { get; set; }
		public MutexAsyncCommand CloseCommand { get; set; }

		public TacheEntrepriseChangeViewModel(ReserveModelBase reserve)
		{
			CloseCommand = new MutexAsyncCommand(CloseAsync);
			ValidateChangeCommand = new MutexAsyncCommand(ValidateChangeAsync);
			// The wrapped item view model gets a null module context.
			ListELRVM = new ListEntreprisesLotsReserveViewModel(new ReserveItemViewModel(reserve, null), false);
		}

		private async Task CloseAsync()
		{
			await DisplayPopupService.Instance.ClosePopupAsync(_popup);
			_tcs.TrySetResult((false, null, null));
		}

		public async Task ValidateChangeAsync()
		{
			var lotValue = ListELRVM.CurrentLot.Model;
			var entrepriseValue = ListELRVM.CurrentEntreprise.Model;

			if (lotValue != null && entrepriseValue != null) // si les deux valeurs sont non null, on peut les changer
			{
				// The popup is closed before the result is set, so the awaiting caller resumes
				// once the popup is gone.
				await DisplayPopupService.Instance.ClosePopupAsync(_popup);
				_tcs.TrySetResult((true, lotValue, entrepriseValue));
			}
			else
				await Messager.MessageAsync(Wording.Skeleton.error, Wording.Skeleton.tacheEntrepriseChangeImpossible, Wording.Skeleton.ok);
		}

		public async Task<(bool Saved, ITacheChantier tache, EntrepriseModel entreprise)> LaunchNewTacheEntrepriseChangeAsync(IEnumerable<AssignationViewModel> assignations, IEnumerable<LotChantierViewModel> taches)
		{
			await ListELRVM.InitSpecific(assignations, taches, null);
			await ListELRVM.InitializeCurrentValues();

			_popup = new TacheEntrepriseChangePopup(this);

			// Stored in _tcs before the popup is pushed so the popup's commands can complete it.
			var tcs = new TaskCompletionSource<(bool, ITacheChantier, EntrepriseModel)>();
			_tcs = tcs;

			await DisplayPopupService.Instance.PushPopupAsync(_popup);

			return await tcs.Task;
		}
	}
}
