using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.Site.Audit;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.Elements.ElementsList;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.SkeletonImpl.Users;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Decoupage.View
{
	/// <summary>
	/// Audit section view model
	/// </summary>
	public class AuditSectionViewModel : SectionViewModelBase, IAuditElementsExportContext
	{
		#region Properties : Elements

		/// <summary>
		/// Gets the audit elements list switcher.
		/// </summary>
		/// <value>The audit elements list switcher.</value>
		public AuditElementsListSectionSwitcher AuditElementsListSwitcher { get; }

		#endregion

		#region Properties : Access

		/// <summary>
		/// Gets the audit access service.
		/// </summary>
		/// <value>The audit access service.</value>
		public AuditAccessService AuditAccessService => _accessService as AuditAccessService;

		#endregion

		#region Properties : UI

		/// <summary>
		/// Gets the subtitle.
		/// </summary>
		/// <value>The subtitle.</value>
		public override string Subtitle => AuditAccessService.Module.GetName();

		#endregion

		#region Properties

		private bool _canAccessComposition = false;

		/// <summary>
		/// Whether the use can access the audit compositions
		/// </summary>
		public bool CanAccessComposition
		{
			get => _canAccessComposition;
			set
			{
				_canAccessComposition = value;
				OnPropertyChanged(nameof(CanAccessComposition));

				// To update in case it changed
				OpenAuditFormTemplateCompositionCommand?.ChangeCanExecute();
			}
		}

		public MutexAsyncCommand OpenAuditFormTemplateCompositionCommand { get; set; }

		#endregion

		#region Constructor

		public AuditSectionViewModel(SiteModel chantier, SectionBaseModel section, AuditAccessService accessService, IDecoupageResolver<DecoupageBaseTileViewModel> tileFactory) : base(chantier, section, accessService, tileFactory)
		{
			AuditElementsListSwitcher = new AuditElementsListSectionSwitcher(chantier, section, accessService, tileFactory);

			// The command only runs while CanAccessComposition is true. That flag starts false and
			// is set only after LoadVMAsync finishes the permission check.
			OpenAuditFormTemplateCompositionCommand = new MutexAsyncCommand(
				AuditAccessService.OpenAuditFormTemplatesCompositionAsync,
				() => CanAccessComposition);
		}

		#endregion

		#region Methods : Overrides

		/// <inheritdoc />
		protected override Task SwitchToElementsAsync() => AuditElementsListSwitcher.SwitchToElementsAsync();
		
		/// <summary>
		/// Load the view model.
		/// </summary>
		/// <returns>The async.</returns>
		/// <param name="initData">Initialize data.</param>
		/// <param name="ct">Cancellation token.</param>
		protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
		{
			// The base load has to finish before the permission check, which reads _site.
			await base.LoadVMAsync(initData, ct);

			// Want to know if the access no access can see the compositions
			CanAccessComposition = await PermissionsController.CanAccessAuditCompositionAsync(_site);
		}

		/// <inheritdoc />
		protected override bool CanExportReport(Report report)
		{
			// Only the audit report can be exported from this view. This predicate is also passed
			// to the export context.
			return report == Report.Audit;
		}

		/// <inheritdoc />
		protected override async Task LaunchExportProcessAsync(Report report)
		{
			await ExportHelper.LaunchAuditElementsExportProcessAsync(this);
		}

		/// <inheritdoc />
		public override ExportContextBase GetExportContext(Report report)
		{
			// The context is built with the section's Model.Id and the same CanExportReport
			// filter, whatever report is asked for.
			return new AuditElementsExportContext(AuditAccessService, _site, Model.Id, CanExportReport);
		}

		/// <inheritdoc />
		public async Task<IEnumerable<AuditElementBase>> GetAuditElementsAsync()
		{
			return await AuditAccessService.GetElementsAsync(Model, default);
		}

		/// <summary>
		/// Reloads the VM async using the data returned by the returning view model
		/// </summary>
		/// <returns>The VM async.</returns>
		/// <param name="returnedData">Returned data.</param>
		/// <param name="ct">Ct.</param>
		protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default)
		{
			// Les tiles qui afficheront un changement d'avancement
			var tilestoRefreshAvancement = new HashSet<DecoupageBaseTileViewModel>();

			// Les tiles qui afficheront un changement de photo
			var tilestoRefreshPhoto = new HashSet<DecoupageBaseTileViewModel>();

			// Join the old list with the new one
			await Task.Run(async () =>
			{
				// Recuperer tout les elements qui ont ete modifie
				IEnumerable<DocumentActionParameter<AuditElementBase>> actionsReturned =
					AppViewModel.Instance.ReturnedDataHistory.GetFrom(_lastRefreshDate).OfType<DocumentActionParameter<AuditElementBase>>();

				// Tous les ID et leurs containers
				var contextsContainersModified =
					actionsReturned.SelectMany(a => a.DocumentActions).ToList();

				// Liste des ids elements
				var ids_element = contextsContainersModified.Select(ract => ract.Id).ToList();

				// Liste des ids conteneurs
				var ids_containers = contextsContainersModified.Select(a => a.ContainerId).ToList();

				// Recuperer les tiles dans la liste visuelle
				var tilesInVisualList = ElementsVisualizationManager.Elements.ToList();

				// Tree nodes are added on top of the flat list, so one tile can be visited twice.
				// The HashSets keep each tile's refresh down to a single call.
				var tilesFomTreeElements = ElementsVisualizationManager.TreeElements.GetChildren(false).OfType<INode<DecoupageBaseTileViewModel>>().Select(node => node.Data).ToList();

				tilesInVisualList.AddRange(tilesFomTreeElements);

				foreach (var tile in tilesInVisualList)
				{
					// On stoppe en cas d'annulation
					ct.ThrowIfCancellationRequested();

					// Hands the tile the same token as the loop, so per-tile work stops together
					// with this reload.
					tile.SetCancellationToken(ct);

					// Quel que soit le type, on met a jour la premiere image
					if (!tile.IsPhotoAvailable)
					{
						tilestoRefreshPhoto.Add(tile);
					}

					// Nothing is queried per tile when no actions came back since
					// _lastRefreshDate. Counting tiles and tiles missing a photo are still
					// refreshed in that case.
					if (actionsReturned.Any())
					{
						// Si plan : mise a jour si un element modifie sur ce plan
						if (tile.Model is PlanModel plan
							&& (await BatMobile.Database.Accessors.AuditAccessor.GetElementIdsByPlanAndModuleAsync(plan.Id, AuditAccessService.Module.Id, AuditAccessService.AuditId)).Intersect(ids_element).Any())
						{
							// A plan tile is refreshed when the plan holds any modified element
							// id, scoped to this module and audit.
							tilestoRefreshAvancement.Add(tile);
						}
						// Si bien : mise a jour si un element modifie par ce bien
						else if (tile.Model is BienModel bien
							&& (await BatMobile.Database.Accessors.AuditAccessor.GetElementsIdsByBienAndModuleAsync(bien.Id, AuditAccessService.Module.Id, AuditAccessService.AuditId)).Intersect(ids_element).Any())
						{
							// A bien tile follows the same rule as a plan tile, using the element
							// ids of that bien.
							tilestoRefreshAvancement.Add(tile);
						}
						// Si zone / bat
						else if (tile.Model is SectionBaseModel section)
						{
							// mise a jour si le plan d'un element modifie correspond au plan de la tile
							if ((await section.GetChildrenOfTypeAsync<PlanModel>(ct)).Select(p => p.Id).Intersect(ids_containers).Any())
							{
								// A section tile compares its child plan ids against the container
								// ids of the actions. For example, child plans {4, 9} and
								// containers [9] give a refresh.
								tilestoRefreshAvancement.Add(tile);
							}
						}
					}

					// Si element de comptage on actualise peut importe ce qu'il s'est passe
					if (tile.IsCounting)
					{
						// Counting tiles are always refreshed, whether or not any action came
						// back.
						tilestoRefreshAvancement.Add(tile);
					}
				}
			}, ct);

			// On actualise en fonction des deux liste que l'on a
			foreach (var tile in tilestoRefreshAvancement)
			{
				// Tiles are reset after the background task finishes, outside Task.Run. A
				// cancelled task throws before any tile is touched.
				tile.ResetAvancement();
			}

			foreach (var tile in tilestoRefreshPhoto)
			{
				tile.RefreshPhoto();
			}

			// This stamp is set only after a reload completes. Cancelled runs keep the old date,
			// so their actions are read again next time.
			_lastRefreshDate = DateTime.UtcNow;
		}

		#endregion
	}
}
