/*
 * Edits a plan's information through several tab view models that all share one working copy of
 * the plan infos, while the caller's instance is kept as the original. Change detection asks each
 * tab whether it differs from that original. Validation runs the tabs one after another against
 * the original and then saves it, while cancellation runs the tabs concurrently. Before going
 * back, intitulés from the original's additional lists are added to the suggestions store. Report
 * export is also limited by the residence type.
 */
namespace BatMobile.Site.Obvobex
{
	using System.Linq;
	using System.Threading.Tasks;
	using BatMobile.Export.Options;
	using BatMobile.SDK.Controls;
	using BatMobile.SDK.Loc;
	using BatMobile.Site.Clients.SharedAreas;
	using BatMobile.Site.Decoupage.Model;
	using BatMobile.Site.Decoupage.Model.Infos;
	using BatMobile.Site.Obvobex.Bien;
	using BatMobile.Site.Obvobex.Compteurs;
	using BatMobile.Site.Obvobex.Contacts;
	using BatMobile.Site.Obvobex.ElementRemis;
	using BatMobile.Site.Obvobex.Livraison;
	using BatMobile.Site.Obvobex.Paiement;
	using BatMobile.Site.Obvobex.Statut;
	using BatMobile.Site.Obvobex.Synchronization;
	using BatMobile.Site.Obvobex.Synthese;
	using BatMobile.Site.Obvobex.Vente;
	using BatMobile.Skeleton.Framework;
	using BatMobile.Suggestions;
	using BatMobile.Utils;
	using Xamarin.Forms.Xaml;

	public partial class PlanInformationsPage : PageSkeleton
	{
	}

	public class PlanInfosEditionViewModel : InfosEditionViewModelBase
	{
		/// <summary>
		/// The caller's instance: tabs validate and cancel against it, and it is the one saved.
		/// </summary>
		private readonly PlanInfos _originalPlanInfos;
		private readonly PlanInfosEditor _planInfosEditor;

		/// <summary>
		/// The as cast yields null when the base part is not a PlanModel.
		/// </summary>
		private PlanModel _plan => _part as PlanModel;

		public PlanInfos PlanInfos { get; set; }

		public override string NavigationId => "plan_infos";

		public PlanInfosEditionViewModel(
			SiteModel site,
			PlanModel plan,
			PlanInfos planInfos,
			PlanInfosEditor planInfosEditor,
			SharedAreasContacts sharedAreasContacts, IAccessService accessService) : base(site, plan, accessService)
		{
			_planInfosEditor = planInfosEditor;
			_originalPlanInfos = planInfos;

			// Tabs edit this copy, so the original stays the reference for UpdateHasChanged and
			// for the validate and cancel calls.
			PlanInfos = Clone(planInfos);

			SyntheseTabVM = new SyntheseTabViewModel(_plan, PlanInfos, _planInfosEditor, _accessService);
			StatutTabVM = new StatutTabViewModel(_plan, PlanInfos, _planInfosEditor, _accessService);
			CompteursTabVM = new CompteursTabViewModel(_plan, PlanInfos, _planInfosEditor, _accessService);
			VenteTabVM = new VenteTabViewModel(_plan, PlanInfos, _planInfosEditor, _accessService);
			PaiementTabVM = new PaiementTabViewModel(_plan, PlanInfos, _planInfosEditor, _accessService);
			BienTabVM = new BienTabViewModel(_plan, PlanInfos, _planInfosEditor, _accessService);
			LivraisonTabVM = new LivraisonTabViewModel(_plan, PlanInfos, _planInfosEditor, _accessService);
			ElementsRemisTabVM = new ElementsRemisTabViewModel(_plan, PlanInfos, _planInfosEditor, _accessService);
			// Only the contacts tab also receives the shared-area contacts and this view model.
			ContactsTabVM = new ContactsTabViewModel(_plan, PlanInfos, _planInfosEditor, sharedAreasContacts, _accessService, this);

			// Unsubscribed in UnloadAsync.
			BienTabVM.BienTypeChanged += BienTabVM_BienTypeChanged;
		}

		private PlanInfos Clone(PlanInfos source)
		{
			var clone = new PlanInfos();
			clone.Clone(source);
			return clone;
		}

		protected override bool CanExportReservesReport(Report report)
		{
			var canExportSupRPorReport = base.CanExportReservesReport(report);

			var canGenerate = true;
			// PVLivraison, PVAnticipe and PVCles are allowed only for non-Psla residences, and
			// PVClesPsla only for Psla. For example, with a Psla residence PVCles gives false and
			// PVClesPsla gives true. Other reports depend on the base check alone.
			switch (report)
			{
				case Report.PVLivraison:
				case Report.PVAnticipe:
				case Report.PVCles:
					canGenerate = PlanInfos.TypeResidence != Decoupage.Model.Infos.TypeResidence.Psla;
					break;
				case Report.PVClesPsla:
					canGenerate = PlanInfos.TypeResidence == Decoupage.Model.Infos.TypeResidence.Psla;
					break;
			}

			return canExportSupRPorReport && canGenerate;
		}

		protected override async Task UnloadAsync()
		{
			await base.UnloadAsync();

			BienTabVM.BienTypeChanged -= BienTabVM_BienTypeChanged;
		}

		protected override void UpdateHasChanged()
		{
			// Any stops at the first tab that reports a change.
			HasChanged = AllTabs.Any(tab => tab.HasChanged(_originalPlanInfos));
		}

		protected async Task UpdateSuggestionsAsync()
		{
			var suggestions = await Suggestions.GetOrCreateCurrentSuggestionsAsync().NoSync();

			// Intitulés that match one of the bien annexes default keys are skipped, so default
			// wordings are not stored as suggestions.
			foreach (var elem in _originalPlanInfos.AdditionalNumeros.Where(suggestion =>
				!BienTabVM.BienAnnexesVM.DefaultSuggestionKeys.Any(defaultSuggKey =>
					Translator.IsDefaultBusinessWording(suggestion.Intitule, defaultSuggKey))))
			{
				suggestions.AddIntituleNumerosSuggestion(elem.Intitule);
			}

			foreach (var elem in _originalPlanInfos.AdditionalElementRemis.Where(suggestion =>
				!ElementsRemisTabVM.ElementsRemisVM.DefaultSuggestionKeys.Any(defaultSuggKey =>
					Translator.IsDefaultBusinessWording(suggestion.Intitule, defaultSuggKey))))
			{
				suggestions.AddIntituleElementsSuggestion(elem.Intitule);
			}

			// Infos complémentaires are added without any default-wording filter.
			foreach (var info in _originalPlanInfos.AdditionalInfoComplementaires)
			{
				suggestions.AddIntituleInfosSuggestion(info.Intitule);
			}

			// Saved once, after all additions.
			await suggestions.Save().NoSync();
		}

		protected override async Task ValidateTabsEditionAsync()
		{
			// Tabs are awaited in this fixed order. The synthèse tab is not validated. If one call
			// throws, the later tabs and the save are not reached.
			await StatutTabVM.ValidateEditionAsync(_originalPlanInfos);
			await CompteursTabVM.ValidateEditionAsync(_originalPlanInfos);
			await VenteTabVM.ValidateEditionAsync(_originalPlanInfos);
			await PaiementTabVM.ValidateEditionAsync(_originalPlanInfos);
			await BienTabVM.ValidateEditionAsync(_originalPlanInfos);
			await LivraisonTabVM.ValidateEditionAsync(_originalPlanInfos);
			await ElementsRemisTabVM.ValidateEditionAsync(_originalPlanInfos);
			await ContactsTabVM.ValidateEditionAsync(_originalPlanInfos);

			await _originalPlanInfos.Save();
		}

		protected override async Task CancelTabsEditionAsync()
		{
			// ToList starts every cancel task before WhenAll awaits them together.
			var cancelTasks = AllTabs.Select(tab => tab.CancelEditionAsync(_originalPlanInfos)).ToList();
			await Task.WhenAll(cancelTasks);
		}

		protected override async Task GoBackAsync(Skeleton.Edition.DocumentAction action = Skeleton.Edition.DocumentAction.None)
		{
			// Suggestions are read from the original infos before the base navigation runs.
			await UpdateSuggestionsAsync();

			await base.GoBackAsync(action);
		}
	}
}
