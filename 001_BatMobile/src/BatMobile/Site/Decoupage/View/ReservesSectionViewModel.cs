/*
 * Drives the section screen for the reserves module: it loads the section, works out which export
 * reports to offer, and refreshes only the tiles touched by data returned from pages visited since
 * the last refresh. LoadVMAsync and ReverseLoadVMAsync both end with ComputeExportConditionsAsync,
 * which fills the protected flags that CanExportReport reads; GetExportContext passes
 * CanExportReport on to the export context. The class passes itself to its SynchronizationManager,
 * and the manager's running state is part of IsLoading. For subcontractors, loading can propose a
 * site synchronization, and going back sends the site id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.Modules;
using BatMobile.Services.Messager;
using BatMobile.Site.Assignation;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Flags;
using BatMobile.Site.GrillesCotation.Navigation;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Utils;
using BatMobile.SkeletonImpl.Synchronization;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Structure.Models;
using BatMobile.Utils;
using BatMobile.Wording;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Decoupage.Model;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Decoupage.View
{
	public class ReservesSectionViewModel : SectionViewModelBase, ISingleSynchronizationContext
	{
		/// <summary>
		/// True when at least one plan of the section has BienType PARTIES_COMMUNES; it enables the
		/// syndic reports below the root zone and stops shared-area exports in
		/// LaunchExportProcessAsync.
		/// </summary>
		protected bool _isContainingSharedAreasItems;

		public SynchronizationManager SynchronizationManager { get; set; }

		public ReserveAccessServiceBase ReserveAccessService => _accessService as ReserveAccessServiceBase;

		public override bool IsLoading
		{
			// A running synchronization counts as loading, so
			// RefreshAfterSynchronizationRunningChanged raises "IsLoading" itself when that state
			// changes.
			get => base.IsLoading || SynchronizationManager.IsSynchronizationRunning;
			set => base.IsLoading = value;
		}

		public override string Subtitle
		{
			get
			{
				IReserveCreateService service = ReserveAccessService;
				// ReserveAccessService is an "as" cast, so it is null for any other access service
				// type, and the subtitle is then empty.
				return service != null ? service.ReserveModule.GetName() : String.Empty;
			}
		}

		public MutexAsyncCommand SynchroSiteCommand { get; set; }

		/// <summary>
		/// Tente de charger les données de synthèse concernant les reserves au niveau de ce chantier
		/// </summary>
		protected async Task ComputeExportConditionsAsync()
		{
			// Shared-area and PSLA flags are only computed for the OBVOBEX service; otherwise they
			// keep their previous values. _isAllPslaItems is true for an empty plan list, because
			// All returns true on an empty set.
			if (_accessService is ObvobexReserveAccessService)
			{
				// The plans are fetched once and then scanned twice with async predicates, once
				// for each flag.
				List<PlanModel> plans = await Model.GetChildrenOfTypeAsync<PlanModel>();
				_isContainingSharedAreasItems = await plans.AnyAsync(async plan => (await plan.GetPlanInfosAsync())?.BienType == BienEnum.PARTIES_COMMUNES);
				_isAllPslaItems = await plans.AllAsync(async plan => (await plan.GetPlanInfosAsync())?.TypeResidence == TypeResidence.Psla);
				plans = null;
			}

			IEnumerable<PrestataireModel> prestataires = await AssignationsAccessor.GetPrestatairesByChantierAsync(_site.Id);
			bool hasAnyPrestataire = await prestataires.AnyAsync(async presta => (await presta.GetEntrepriseAsync()) != null);
			prestataires = null;
			// The && operators short-circuit, so the legacy fields are only checked when an
			// earlier condition holds; PVReceptionLot is offered only if a prestataire has an
			// entreprise and both "LotFieldId" and "EntrepriseFieldId" are enabled.
			bool isLegacyEnableForPrestataire = hasAnyPrestataire && await LegacyFieldTools.IsLegacyFieldEnabled("LotFieldId");
			bool isLegacyEnableForEntreprise = isLegacyEnableForPrestataire && await LegacyFieldTools.IsLegacyFieldEnabled("EntrepriseFieldId");
			_hasAnyValidIntervenant = isLegacyEnableForEntreprise;

			IEnumerable<ReserveModelBase> reserves;
			// A model with a PredecessorId limits the query to its own reserves; otherwise the
			// whole site is queried. Only whether the result is empty is kept.
			if (Model != null && !String.IsNullOrEmpty(Model.PredecessorId))
			{
				reserves = await ReserveAccessService.GetReservesAsync(_site, Model);
			}
			else
			{
				reserves = await ReserveAccessService.GetReservesAsync(_site);
			}
			_isAnyReserves = reserves.Any();
			reserves = null;

			((MutexAsyncCommand)ExportReportCommand)?.ChangeCanExecute();
		}

		/// <summary>
		/// All flags start false until ComputeExportConditionsAsync runs, so before that, reports
		/// that need a true flag are hidden, while PVLivraison, PVAnticipe and PVCles are allowed
		/// below the root zone.
		/// </summary>
		protected bool _isAllPslaItems = false;
		protected bool _canAccessSharedAreasContacts = false;
		protected bool _isAnyReserves = false;
		protected bool _hasAnyValidIntervenant = false;

		public ReservesSectionViewModel(SiteModel chantier, SectionBaseModel section, ReserveAccessServiceBase accessService, IDecoupageResolver<DecoupageBaseTileViewModel> tileFactory) : base(chantier, section, accessService, tileFactory)
		{
			// The manager gets this instance as its synchronization context.
			SynchronizationManager = new SynchronizationManager(this);
		}


		protected override async Task SwitchToElementsAsync()
		{
			// The list page gets a ListToSectionNavPresenter built over the same site, service,
			// tile factory and model as this section.
			ReservesListPage page = new ReservesListPage(new ReservesListViewModel(ReserveAccessService, _site, Model, new ListToSectionNavPresenter(_site, ReserveAccessService, _tileFactory, Model), null), true);
			await AppViewModel.Instance.NavigateAsync(page);
		}

		protected override bool CanOpenSharedAreasContacts()
		{
			return _accessService is ObvobexReserveAccessService && _canAccessSharedAreasContacts;
		}

		protected override bool CanExportReport(Report report)
		{
			switch (report)
			{
				case Report.PVLivraison:
				case Report.PVAnticipe:
				case Report.PVCles:
					// Example: at the root zone none of these three reports is offered; in a
					// sub-zone where every plan is PSLA, only PVClesPsla is offered in their
					// place, because the two cases test _isAllPslaItems in opposite ways.
					return !Model.Id.Equals(_site.RootZoneId) && !_isAllPslaItems;
				case Report.PVClesPsla:
					return !Model.Id.Equals(_site.RootZoneId) && _isAllPslaItems;
				case Report.RapportReserves:
					// This is true for a subcontractor or for the OPR or OBVOBEX services.
					return !(!Session.CurrentUser.IsSubcontractor() && !(_accessService is OprReserveAccessService)) || _accessService is ObvobexReserveAccessService;
				case Report.FicheReserve:
					// On top of the user or service rule, a reserve sheet also needs at least one
					// reserve found by the last computation.
					return ((Session.CurrentUser.IsSubcontractor() || _accessService is OprReserveAccessService || _accessService is ObvobexReserveAccessService) && _isAnyReserves);
				case Report.PVLivraisonSyndic:
				case Report.PVClesSyndic:
					// Syndic reports are always allowed at the root zone; elsewhere they need
					// shared-area plans.
					return Model.Id.Equals(_site.RootZoneId) || _isContainingSharedAreasItems;
				case Report.PVReceptionLot:
					return _hasAnyValidIntervenant;
				default:
					return true;
			}
		}

		protected override async Task LaunchExportProcessAsync(Report report)
		{
			// A shared-area report can be offered at the root zone with no shared-area plans, so
			// this check shows a data error there instead of exporting.
			if (report.IsSharedAreasReport() && !_isContainingSharedAreasItems)
			{
				await MessagerServices.ShowMessageAsync(Wording.Skeleton.dataError, Business.sharedAreasExportDataError);
			}
			else
			{
				await ExportHelper.LaunchReservesExportProcessAsync(report, ReportRequestSource.Section, this);
			}
		}

		public override ExportContextBase GetExportContext(Report report)
		{
			// CanExportReport is passed as a delegate, so the export context applies the same
			// report rules as this screen.
			return new Site.Reserve.Export.ReservesExportContext(_accessService as ReserveAccessServiceBase, _site,  Model, CanExportReport);
		}

		public bool CanSynchronize()
		{
			// Synchronization is offered only to subcontractors, and only at the site's root zone.
			return Session.CurrentUser.IsSubcontractor() && Model.Id.Equals(_site.RootZoneId);
		}

		public SiteModel GetContextSite()
		{
			return _site;
		}

		public void RefreshAfterSynchronizationRunningChanged()
		{
			OnPropertyChanged("IsLoading");
		}

		public async Task GlobalReloadAsync()
		{
			// The displayed tiles are cleared before the reload rebuilds them, then the structure
			// manager is initialized again with true.
			ElementsVisualizationManager.Elements.Clear();
			await LoadVMAsync();
			await SitesStructureManager.LocalInstance.InitializeAsync(true);
		}

		protected override async Task<IEnumerable<PartBaseModel>> GetSectionsAsync(CancellationToken ct = default(CancellationToken), SectionBaseModel section = null)
		{
			// For subcontractors, GetReservesAsync is called once per section, one after another.
			// A section without reserves is dropped; for example, of three lots with reserves in
			// only one, one lot stays.
			IEnumerable<PartBaseModel> sections = await base.GetSectionsAsync(ct, section).NoSync();

			// On filtre les lots en fonction des réserves affectées au presta
			if (Session.CurrentUser.IsSubcontractor())
			{
				// On check toutes les réserves du chantier pour voir quels lots sont concernés
				List<PartBaseModel> notEmptySections = new List<PartBaseModel>();
				foreach (PartBaseModel subSection in sections)
				{
					IEnumerable<ReserveModelBase> list = await ReserveAccessService.GetReservesAsync(_site, subSection, ct);
					if (list.Any()) notEmptySections.Add(subSection);
				}
				sections = notEmptySections;
			}

			// GDC la hiérarchie descend jusqu'au bien
			if (ReserveAccessService.ReserveModule.GetModule() == ApplicationModule.GDC)
			{
				// In the GDC module, only ZoneModel and BienModel parts stay. This filter runs
				// after the subcontractor filter, so both apply.
				List<PartBaseModel> listBienZoneSections = new List<PartBaseModel>();
				foreach (PartBaseModel part in sections)
				{
					if (part is ZoneModel || part is BienModel)
					{
						listBienZoneSections.Add(part);
					}
				}
				sections = listBienZoneSections;
			}
			return sections;
		}

		protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default(CancellationToken))
		{
			// The display mode is brought back in line with the user's preferred navigation mode,
			// which may have changed on the visited page.
			if (ElementsVisualizationManager.Mode != Session.UserSettings.PreferredNavigationMode)
			{
				await ElementsVisualizationManager.SwitchDisplayModeAsync();
			}

			// HashSets make sure a tile that matches several rules, or appears in both the flat
			// and the tree lists, is reset only once.
			HashSet<DecoupageBaseTileViewModel> tilestoRefreshAvancement = new HashSet<DecoupageBaseTileViewModel>();
			HashSet<DecoupageBaseTileViewModel> tilesToRefreshCompletion = new HashSet<DecoupageBaseTileViewModel>();
			HashSet<DecoupageBaseTileViewModel> tilestoRefreshPhoto = new HashSet<DecoupageBaseTileViewModel>();

			// The scan runs in a background task under ct. The tile resets below run after it has
			// completed.
			await Task.Run(async () =>
			{
				// Only data returned since _lastRefreshDate is taken, so data already handled by
				// an earlier reverse load is not applied again.
				IEnumerable<ReserveActionParameter> returnedReserves = AppViewModel.Instance.ReturnedDataHistory.GetFrom(_lastRefreshDate).OfType<ReserveActionParameter>();
				IEnumerable<GdcNavigationParameter> returnedObvobexNavParameter = AppViewModel.Instance.ReturnedDataHistory.GetFrom(_lastRefreshDate).OfType<GdcNavigationParameter>();
				List<DocumentActionItem<ReserveModelBase>> returnedReservesActions = returnedReserves.SelectMany(a => a.DocumentActions).ToList();
				List<string> refreshedReservesId = returnedReservesActions.Select(ract => ract.Id).ToList();
				List<string> refreshedContainerId = returnedReservesActions.Select(a => a.ContainerId).ToList();

				List<DecoupageBaseTileViewModel> elts = ElementsVisualizationManager.Elements.ToList();
				// The tree children are added to the flat elements so that tiles in both display
				// modes are checked.
				List<DecoupageBaseTileViewModel> nestedElts = ElementsVisualizationManager.TreeElements.GetChildren(false).OfType<INode<DecoupageBaseTileViewModel>>().Select(node => node.Data).ToList();
				elts.AddRange(nestedElts);

				foreach (DecoupageBaseTileViewModel tile in elts)
				{
					ct.ThrowIfCancellationRequested();
					tile.SetCancellationToken(ct);
					if (!tile.IsPhotoAvailable)
					{
						tilestoRefreshPhoto.Add(tile);
					}
					if (returnedReserves.Any())
					{
						// Plan and bien tiles are matched by the ids of their reserves. Section
						// tiles are matched further down through the container ids of their child
						// plans.
						if (tile.Model is PlanModel plan && (await plan.GetAllReserveIds()).Intersect(refreshedReservesId).Any())
						{
							tilestoRefreshAvancement.Add(tile);
						}
						else if (tile.Model is BienModel bien && (await bien.GetAllReserveIds()).Intersect(refreshedReservesId).Any())
						{
							tilestoRefreshAvancement.Add(tile);
						}
						// Cas FicheNav : On doit aller chercher le plan d'abord avant de récupérer les réserves dans Avancement
						// Sinon pas de réserve sur la SectionBaseModel donc mise à jour de l'avancement ni avancement affichage compteur
						else if (tile.Model is SectionBaseModel section)
						{
							List<PlanModel> plans = await section.GetChildrenOfTypeAsync<PlanModel>(ct);
							IEnumerable<string> idsPlan = plans.Select(p => p.Id);
							if (idsPlan.Intersect(refreshedContainerId).Any())
							{
								tilestoRefreshAvancement.Add(tile);
							}
						}
					}
					PartBaseTileVM partTileVM = tile as PartBaseTileVM;
					// A completion reset applies only to tiles in the GDC module, and only when
					// GDC navigation data with a matching BienId came back, either directly or
					// through a child bien.
					if ((partTileVM?.IsInGDCModule ?? false) && returnedObvobexNavParameter.Any())
					{
						if (tile.Model is BienModel tileBien && returnedObvobexNavParameter.Select(b => b.BienId).Contains(tileBien.Id))
						{
							tilesToRefreshCompletion.Add(tile);
						}
						else if (tile.Model is SectionBaseModel sectionBien)
						{
							List<BienModel> biens = await sectionBien.GetChildrenOfTypeAsync<BienModel>(ct);
							IEnumerable<string> idsBien = biens.Select(p => p.Id);
							if (idsBien.Intersect(returnedObvobexNavParameter.Select(b => b.BienId).ToList()).Any())
							{
								tilesToRefreshCompletion.Add(tile);
							}
						}
					}
					// A tile that is counting gets its avancement reset whatever data came back.
					if (tile.IsCounting)
					{
						tilestoRefreshAvancement.Add(tile);
					}
				}
			}, ct);

			foreach (DecoupageBaseTileViewModel tile in tilestoRefreshAvancement)
			{
				tile.ResetAvancement();
			}
			foreach (DecoupageBaseTileViewModel tile in tilesToRefreshCompletion)
			{
				if (tile is PartBaseTileVM partTileVM)
				{
					partTileVM.ResetCompletion();
				}
			}
			foreach (DecoupageBaseTileViewModel tile in tilestoRefreshPhoto)
			{
				tile.RefreshPhoto();
			}

			// The next reverse load takes only data returned after this point. The export flags
			// are worked out again because the returned actions may have changed the reserves.
			_lastRefreshDate = DateTime.UtcNow;
			await ComputeExportConditionsAsync();
		}

		protected override async Task LoadVMAsync(INavigationParameter initData = null, CancellationToken ct = default(CancellationToken))
		{
			await base.LoadVMAsync(initData, ct);
			// The permission is read after the base load and the command is told to re-evaluate,
			// so the shared-area contacts button follows the new value.
			_canAccessSharedAreasContacts = await PermissionsController.CanAccessObvobexContactsAsync(_site, _accessService.ModuleContext);
			OpenSharedAreasContactsCommand?.ChangeCanExecute();
			await ComputeExportConditionsAsync();

			// proposer a l'utilisateur de faire une synchro si la zone est syncable
			if (CanSynchronize())
			{
				LocalAncestorSynchronizationState lass = await LocalAncestorSynchronizationStateHelper.GetStateAsync(_site.Id);
				// The prompt shows only when a synchronization state exists and is not UpToDate; a
				// null state shows nothing.
				if (lass != null && lass.AncestorState != AncestorSynchronizationState.UpToDate)
				{
					if (await AppViewModel.Instance.MessageAsync(string.Empty, Wording.Skeleton.subcontractorSynchronizeQuery, Wording.Skeleton.yes, Wording.Skeleton.no))
					{
						await SynchronizationManager.SynchronizeSiteAsync(_site, true);
					}
				}
			}
		}

		public override async Task<bool> NavigateBackAsync()
		{
			if (Session.CurrentUser.IsSubcontractor())
			{
				// Subcontractors go back with a SiteNavigationParameter that carries the site id;
				// other users use the default back navigation.
				return await NavigateBackWithDataAsync(new SiteNavigationParameter(_site.Id));
			}
			return await base.NavigateBackAsync();
		}

	}
}
