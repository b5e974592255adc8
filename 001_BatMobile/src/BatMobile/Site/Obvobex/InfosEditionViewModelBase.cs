/*
 * An abstract view model that edits the information of one part of a site through a set of tab
 * view models, and also serves as the export context for reserves reports. On load it preloads
 * each tab in AllTabs, subscribes one weak handler to every tab's ValuesChanged, then loads the
 * synthesis tab. Unload removes those subscriptions and unloads the tabs. Each value change
 * recomputes HasChanged from the tabs and refreshes whether the export command can run. Validation
 * and cancellation may ask the user to confirm, delegate the tab-level work to the subclass, then
 * navigate back.
 */
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Obvobex.Bien;
using BatMobile.Site.Obvobex.Compteurs;
using BatMobile.Site.Obvobex.Contacts;
using BatMobile.Site.Obvobex.ElementRemis;
using BatMobile.Site.Obvobex.Livraison;
using BatMobile.Site.Obvobex.Paiement;
using BatMobile.Site.Obvobex.Statut;
using BatMobile.Site.Obvobex.Synthese;
using BatMobile.Site.Obvobex.Vente;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Export;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Utils;
using BatMobile.SDK.Controls.Filters;
using MoreLinq;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model.Infos;

namespace BatMobile.Site.Obvobex
{
	public abstract class InfosEditionViewModelBase : PageSkeletonViewModelBase, IExportContext
	{
		#region Attributes

		/// <summary>
		/// Indique si une valeur a été modifiée par l'utilisateur et donc si la base doit être mise à jour lors de la validation
		/// </summary>
		protected bool _hasChanged;

		/// <summary>
		/// Lot en cours d'édition
		/// </summary>
		protected PartBaseModel _part;

		/// <summary>
		/// Cast with "as" in GetExportContext, so an access service that is not a
		/// ReserveAccessServiceBase reaches the export context as null.
		/// </summary>
		protected IAccessService _accessService;

		/// <summary>
		/// To prevent any RAM leak due to onto <see cref="Skeleton.Settings.AppSettings"/>
		/// </summary>
		protected WeakEventHandler<EventArgs> _infosValuesChangedHandler;

		#endregion

		#region Protected properties

		/// <summary>
		/// Indique si au moins une des valeurs de l'un des onglet a été modifiée
		/// </summary>
		public bool HasChanged
		{
			get => _hasChanged;
			// Raises PropertyChanged on every assignment, even when the value is unchanged.
			set
			{
				_hasChanged = value;
				OnPropertyChanged(nameof(HasChanged));
			}
		}

		#endregion

		#region Public props

		public SiteModel Site { get; }

		public override string Title => Wording.Business.propriete + Wording.Skeleton.colon + _part.Label;

		/// <summary>
		/// Builds a new list on each access and leaves out SyntheseTabVM, so the synthesis tab is
		/// neither preloaded, subscribed, unloaded nor counted in HasChanged. Subclasses must
		/// assign these tab properties before LoadVMAsync runs, since the subscription loop
		/// dereferences each entry.
		/// </summary>
		public IEnumerable<TabViewModelBase> AllTabs { get => new List<TabViewModelBase> { StatutTabVM, CompteursTabVM, VenteTabVM, PaiementTabVM, BienTabVM, LivraisonTabVM, ElementsRemisTabVM, ContactsTabVM }; }

		public SyntheseTabViewModel SyntheseTabVM { get; set; }

		public StatutTabViewModel StatutTabVM { get; set; }

		public CompteursTabViewModel CompteursTabVM { get; set; }

		public PaiementTabViewModel PaiementTabVM { get; set; }

		public VenteTabViewModel VenteTabVM { get; set; }

		public BienTabViewModel BienTabVM { get; set; }

		public LivraisonTabViewModel LivraisonTabVM { get; set; }

		public ElementsRemisTabViewModel ElementsRemisTabVM { get; set; }

		public ContactsTabViewModel ContactsTabVM { get; set; }
		#endregion

		#region Base methods

		protected InfosEditionViewModelBase(SiteModel site, PartBaseModel part, IAccessService accessService) : base(true)
		{
			Site = site;
			_part = part;
			_accessService = accessService;
			// The same wrapper's Handler is used to subscribe in LoadVMAsync and to unsubscribe in
			// UnloadAsync.
			_infosValuesChangedHandler = new WeakEventHandler<EventArgs>(InfosValuesChanged);

			SelectTabCommand = new MutexAsyncCommand<TabViewModelBase>(async tvmb => await LoadTabAsync(tvmb));
			CancelEditionCommand = new MutexAsyncCommand(CancelEditionAsync);
			// The CanExecute predicate is re-queried through ChangeCanExecute whenever a tab
			// reports a value change.
			ExportReportCommand = new MutexAsyncCommand<Report>(async (r) => await ExportHelper.LaunchReservesExportProcessAsync(r, Reserve.Export.Options.ReportRequestSource.Unknown, this), r => ExportHelper.CanExportReport(r, this));
		}
		#endregion

		/// <summary>
		/// Delivery and key reports (PVLivraison, PVAnticipe, PVCles, PVClesPsla) are allowed
		/// unless the part is of type PARTIES_COMMUNES; a null BienTabVM also allows them, because
		/// null differs from that value. Any other report is allowed only if it is a shared-area
		/// report and the part is PARTIES_COMMUNES, so a null BienTabVM refuses it.
		/// </summary>
		protected virtual bool CanExportReservesReport(Report report)
		{
			return report switch
			{
				Report.PVLivraison 
				or Report.PVAnticipe 
				or Report.PVCles 
				or Report.PVClesPsla
					=> 
					BienTabVM?.BienType != BienEnum.PARTIES_COMMUNES,
				_ 
					=> 
					report.IsSharedAreasReport() && BienTabVM?.BienType == BienEnum.PARTIES_COMMUNES,
			};
		}

		/// <summary>
		/// Obtient le <see cref="ExportContextBase"/> spécifique aux réserves es type de fiche en cours d'édition
		/// </summary>
		/// <returns></returns>
		public ExportContextBase GetExportContext(Report report)
		{
			// Passes CanExportReservesReport as a delegate, so the context checks the tab state at
			// export time rather than at creation.
			return new ReservesExportContext(_accessService as ReserveAccessServiceBase, Site, _part, CanExportReservesReport);
		}

		#region Events

		/// <summary>
		/// Handles a change of the part's type: payment tab visibility and the contacts list depend
		/// on it.
		/// </summary>
		protected void BienTabVM_BienTypeChanged(object sender, BienTypeEventArgs e)
		{
			PaiementTabVM.RefreshVisibility();
			ContactsTabVM.RefreshOnTypeChanged(e.NewBienType);
		}
		#endregion

		#region Public and protected methods

		public MutexAsyncCommand<TabViewModelBase> SelectTabCommand { get; set; }

		public MutexAsyncCommand<Report> ExportReportCommand { get; set; }

		public MutexAsyncCommand CancelEditionCommand { get; set; }

		protected void InfosValuesChanged(object sender, EventArgs e)
		{
			UpdateHasChanged();
			ExportReportCommand.ChangeCanExecute();
		}

		protected virtual void UpdateHasChanged()
		{
			// Any stops at the first tab that reports a change.
			HasChanged = AllTabs.Any(tab => tab.HasChanged());
		}

		/// <summary>
		/// The first selection of a tab loads it and marks it loaded. Later selections reload
		/// nothing, except the synthesis tab, which recomputes its values so they reflect edits
		/// made in other tabs.
		/// </summary>
		protected async Task LoadTabAsync(TabViewModelBase tabViewModel)
		{
			IsLoading = true;

			if (!tabViewModel.IsLoaded)
			{
				await tabViewModel.LoadAsync();
				tabViewModel.IsLoaded = true;
			}
			else
			{
				if (tabViewModel is SyntheseTabViewModel stvm)
				{
					await stvm.UpdateAllValuesAsync();
				}
            }

			IsLoading = false;
		}

		/// <summary>
		/// Méthode de préchargement des onglets d'information
		/// </summary>
		/// <returns></returns>
		protected virtual async Task PreLoadTabsAsync()
		{
			foreach (var tab in AllTabs)
			{
				await tab.PreLoadVMAsync();
			}
		}

		protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
		{
			await PreLoadTabsAsync();
			AllTabs.ForEach(tab => tab.ValuesChanged += _infosValuesChangedHandler.Handler);
			// Goes through LoadTabAsync so the synthesis tab is marked loaded and is only
			// refreshed on later selections.
			await LoadTabAsync(SyntheseTabVM);
		}

		protected override async Task UnloadAsync()
		{
			AllTabs.ForEach(tab => tab.ValuesChanged -= _infosValuesChangedHandler.Handler);
			// Tabs unload concurrently, and the method completes when all of them have finished.
			await Task.WhenAll(AllTabs.Select(tab => tab.UnloadVMAsync()).ToList());
		}

		/// <summary>
		/// On return from another page, the shared-area contacts are fetched again from the site
		/// and pushed into the contacts tab.
		/// </summary>
		protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default)
		{
			await base.ReverseLoadVMAsync(returnedData, ct);

			// Initialisation du contact pour les parties communes
			ContactsTabVM.InitializeSharedAreasContacts(await Site.GetSharedAreasContactsAsync());
		}

		/// <summary>
		/// Returns true only if navigation happened. With no changes it goes back at once without
		/// cancelling the tabs. With changes it asks for confirmation, adding the planned
		/// migration's warning if any. If the user declines, it stays on the page and keeps the
		/// edits.
		/// </summary>
		protected async Task<bool> CancelEditionAsync()
		{
			IsLoading = true;
			bool result = false;
			bool hasNavigated = false;
			if (HasChanged)
			{
				string cancellationMessage = Wording.Skeleton.cancelNavFormCancelModif;
				if (StatutTabVM.MigrationPlanned != MigrationStatus.None)
				{
					cancellationMessage += "\n\n" + StatutTabVM.MigrationPlanned.GetCancellationConfirmationString();
				}

				result = await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.cancelNavFormCancelModifTitle, cancellationMessage, Wording.Skeleton.yes, Wording.Skeleton.no);
			}
			else
			{
				await GoBackAsync(DocumentAction.Cancelled);
				hasNavigated = true;
			}

			if (result)
			{
				await CancelTabsEditionAsync();
				await GoBackAsync(DocumentAction.Cancelled);
				hasNavigated = true;
			}
			IsLoading = false;
			return hasNavigated;
		}

		protected abstract Task ValidateTabsEditionAsync();

		protected abstract Task CancelTabsEditionAsync();

		/// <summary>
		/// The base implementation ignores the action and simply navigates back; overrides can use
		/// it.
		/// </summary>
		protected virtual async Task GoBackAsync(DocumentAction action = DocumentAction.None)
		{
			await AppViewModel.Instance.NavigateBackAsync();
		}

		/// <summary>
		/// When the user refuses the migration confirmation, nothing is saved and false is
		/// returned. With goBack false the page stays open, so HasChanged is recomputed from the
		/// tabs after saving.
		/// </summary>
		public async Task<bool> ValidateEditionAsync(bool goBack = true)
		{
			IsLoading = true;
			bool couldValidate = false;

			if (StatutTabVM.MigrationPlanned == MigrationStatus.None   // pas de migration prevue
				|| await ApplicationServices.Messager.MessageAsync(string.Empty, StatutTabVM.MigrationPlanned.GetValidationConfirmationString(), Wording.Skeleton.yes, Wording.Skeleton.no)) // confirmation demandée
			{
				await ValidateTabsEditionAsync();
				couldValidate = true;
				if (goBack)
				{
					await GoBackAsync();
				}
				else
				{
					UpdateHasChanged();
				}
			}

			IsLoading = false;
			return couldValidate;
        }

		/// <summary>
		/// Pending changes are saved rather than discarded on back navigation. Without changes,
		/// cancellation navigates back directly.
		/// </summary>
		public override async Task<bool> NavigateBackAsync()
		{
			if (HasChanged)
			{
				return await ValidateEditionAsync(true);
			}
			else
			{
				return await CancelEditionAsync();
			}
		}

		/// <summary>
		/// A physical back press always goes through cancellation, which asks before discarding
		/// changes.
		/// </summary>
		public override async Task NavigateBackPhysicallyAsync()
		{
			await CancelEditionAsync();
		}

		/// <summary>
		/// Export context members for a single-site page: no filters, no sorted column and only
		/// this page's site.
		/// </summary>
		public IEnumerable<FilterViewModelBase> GetFilters() => new List<FilterViewModelBase>();

		public string GetSortedColumnId() => null;

		public IEnumerable<SiteModel> GetSites() => Site.AsEnumerable();

		public bool IsConcerningMultipleSites() => false;
		#endregion
	}
}
