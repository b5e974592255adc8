/*
 * Opens a part from a link made of a root id and a part id by driving the app's pages step by
 * step. NavigateFrontward lets a non-subcontractor pick a module, opens the site from SitesPage,
 * then opens the module or submodule on MultiModulesPage. If the shown root section matches the
 * first predecessor id, it hands over to NavigateThroughPartsAsync, which opens each nested
 * section tile or bien plan in turn. Each page check goes through CheckCurrentPageType, which only
 * matches while HardLoadingFakePage is on top of the navigation stack, and a missing tile, plan or
 * submodule ends navigation without a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Modules;
using BatMobile.Modules.Tiles;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.GrillesCotation;
using BatMobile.Site.GrillesCotation.View;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Users;
using BatMobile.Sites;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;
using ApplicationModuleTileViewModel = BatMobile.Modules.Tiles.ApplicationModuleTileViewModel;

namespace BatMobile.ResourceNavigation.Navigators
{
	public class PartNavigator : ResourceNavigator
	{

		public override bool NeedsAuthentication => true;

		/// <summary>
		/// Used to load the SiteModel and the SitesAccessor site, and compared with the modules
		/// page's NavigationId in FrontwardNavigationPredicate.
		/// </summary>
		public string RootId { get; set; }

		/// <summary>
		/// Its predecessor id chain drives the section and plan walk.
		/// </summary>
		public string PartId { get; set; }

		public PartNavigator(string rootId, string partId)
		{
			RootId = rootId;
			PartId = partId;
		}

		/// <summary>
		/// Opens each remaining predecessor id either as a section tile (SectionPage current) or as
		/// a plan of a bien (GrilleMultiPage current). Does nothing if the current page isn't a
		/// SectionPage.
		/// </summary>
		private async Task NavigateThroughPartsAsync()
		{
			SectionViewModelBase currentSectionVM    = null;
			DecoupageBaseTileViewModel decoupageVM = null;
			var                  sectionPage         = default(Page);
			var nav = Application.Current.MainPage as NavigationPage;
			if (nav != null &&
			    CheckCurrentPageType<SectionPage>(nav, out sectionPage))
				currentSectionVM = sectionPage.BindingContext as SectionViewModelBase;
			if (currentSectionVM != null)
			{
				var predecessorsIds = await PartsAccessor.GetPredecessorIdsRecursively(PartId);
				// Pops ids until the current section's id no longer appears, so the section
				// already shown isn't opened again.
				while (predecessorsIds.IndexOf(currentSectionVM.Model.Id) >= 0)
				{
					predecessorsIds.Pop();
				}
				while (predecessorsIds.Any())
				{
					var nextPart = predecessorsIds.Pop();
					// The page is read again on each pass, because opening the previous tile or
					// plan can change it.
					if (CheckCurrentPageType<SectionPage>(nav, out sectionPage) &&
					    sectionPage.BindingContext is SectionViewModelBase sectionVM)
					{
						// load containing chantier
						await Task.Run(() => SpinWait.SpinUntil(() => sectionVM.IsNotLoading));
						// search part in loaded parts recursively
						// or try to find a corresponding Tile in case the part is not loaded (we need a Tile to open a part)
						var correspondingTile = sectionVM.ElementsVisualizationManager.IsInTreeMode
							? ((System.Collections.IEnumerable) sectionVM
								.     ElementsVisualizationManager.TreeElements).OfType<INode<DecoupageBaseTileViewModel>>()
							                                                                 .FirstOrDefault(
								                                                                 t => t.Data.Model.Id.Equals(nextPart))?.Data
							: sectionVM.ElementsVisualizationManager.Elements.FirstOrDefault(t => t.Model.Id.Equals(nextPart));
						if (correspondingTile  != null 
							&& correspondingTile != null)
						{
							decoupageVM = correspondingTile;
						}
						else
						{
							return;
						}
						// open tile and access the desired part
						await decoupageVM.OpenAsync();
						decoupageVM = null;
					}
					else
					{
						// If neither a SectionPage nor a GrilleMultiPage is current, this id is
						// consumed with no action and the loop moves on.
						var gdcBienPage = default(Page);
						if (CheckCurrentPageType<GrilleMultiPage>(nav, out gdcBienPage) &&
						    gdcBienPage.BindingContext is BienViewModel bienVM)
						{
							// before loading check mode and switch if needed
							if (bienVM.CurrentMode == GrilleMultiPageMode.CheckList)
							{
								bienVM.SwitchPageModeCommand.Execute(GrilleMultiPageMode.Plans);
							}
							// load containing bien
							await Task.Run(() => SpinWait.SpinUntil(() => !bienVM.IsLoading));
							// search corresponding plan in loaded plans
							var planVM = bienVM.Plans.FirstOrDefault(p => p.Plan.Id.Equals(nextPart));
							if (planVM == null)
							{
								return;
							}
							// access part
							if (bienVM.SelectedPlan != planVM)
							{
								await bienVM.SetCurrentPlan(planVM);
							}
							await bienVM.LoadPoisAsync();
						}

					}
				}
			}
		}

		/// <summary>
		/// Subcontractors skip the module picker, so selectedModule stays null and the module-page
		/// step below is skipped.
		/// </summary>
		public override async Task NavigateFrontward()
		{
			var mainPage = default(Page);
			if (Application.Current.MainPage is NavigationPage nav)
			{
				ReserveModule selectedModule = null;
				if (!Session.CurrentUser.IsSubcontractor())
				{
					// if client, ask for module
					var site             = await LazySerialization.GetAsync<SiteModel>(RootId);
					// A site missing from local storage, or not available in its serialized state,
					// ends navigation with a message box.
					if (site == null || !(await SerializedSiteStates.GetInstanceAsync()).GetState(RootId).IsSiteAvailable())
					{
						await AppViewModel.Instance.MessageAsync(Wording.Skeleton.resourceNavFailed, Wording.Business.siteNotFoundSynchro, Wording.Skeleton.ok);
						return;
					}
					var modulePickerViewModel = new ModulePickerViewModel(site);
					await modulePickerViewModel.LoadAsync();
					var modulePickerPopup = new ModulePickerPopup(modulePickerViewModel);
					await Services.DisplayPopupService.Instance.CloseAllPopupAsync();
					await Services.DisplayPopupService.Instance.PushPopupAsync(modulePickerPopup);
					selectedModule = await modulePickerPopup.SelectModuleAsync();
					if(selectedModule == null) return;
				}
				// access site
				if (CheckCurrentPageType<SitesPage>(nav, out mainPage) &&
				    mainPage.BindingContext is SitesViewModel mainVM)
				{
					// Runs only when SitesPage is current; a null site tile ends navigation.
					var siteTile = await mainVM.GetSiteTileViewModelAsync( await SitesAccessor.GetSiteAsync(RootId), false);

					if (siteTile != null)
						await siteTile.OpenSiteAsync();
					else
					{
						return;
					}

				}
				// access module page
				var modulesPage = default(Page);
				if (CheckCurrentPageType<MultiModulesPage>(nav, out modulesPage) &&
				    modulesPage.BindingContext is MultiModulesViewModel modulesVM &&
				    selectedModule != null)
				{
					await Task.Run(() => SpinWait.SpinUntil(() => !modulesVM.IsLoading));
					var correspondingModuleTile =
						modulesVM.Modules.FirstOrDefault(t => t.Model.Module == selectedModule.GetModule());
					if (correspondingModuleTile == null)
					{
						return;
					}
					// and sousmodule if header doesn't have a open action
					if (correspondingModuleTile is ApplicationModuleExpandableTileViewModel expandableTileVM)
					{
						expandableTileVM.IsExpanded = true;
						var correspondingSubmoduleTile =
							expandableTileVM.SousModules.FirstOrDefault(sm => sm.Model.Id.Equals(selectedModule.Id));
						if (correspondingSubmoduleTile != null && correspondingSubmoduleTile.OpenCommand != null)
						{
							await correspondingSubmoduleTile.OpenCommand.ExecuteAsync();
						}
						else
						{
							return;
						}
					}
					// otherwise edit parts
					else if (correspondingModuleTile is ApplicationModuleTileViewModel tileVM)
					{
						await tileVM.OpenCommand?.ExecuteAsync();
					}
				}
				// The chain's first id must be the root section now shown, otherwise navigation
				// stops; NavigateThroughPartsAsync then fetches the chain again itself.
				var predecessorsIds = await PartsAccessor.GetPredecessorIdsRecursively(PartId);
				if (predecessorsIds.Any() &&
				    CheckCurrentPageType<SectionPage>(nav, out var rootZonePage) &&
				    rootZonePage.BindingContext is SectionViewModelBase rootZoneVM)
				{
					// don't search if part not in this chantier
					if (rootZoneVM.Model.Id != predecessorsIds.FirstOrDefault())
					{
						return;
					}
					predecessorsIds.Pop();
					// rootzone is already loaded, so we can start loading sections
					await NavigateThroughPartsAsync();
				}
			}
		}

		/// <summary>
		/// Pushes HardLoadingFakePage so CheckCurrentPageType can match during the walk, runs
		/// NavigateThroughPartsAsync, then pops the top page.
		/// </summary>
		public async Task NavigateThroughPartsWithLoaderAsync()
		{
			var fakePage = new HardLoadingFakePage();
			await AppViewModel.Instance.NavigateAsync(fakePage, true, false);
			await NavigateThroughPartsAsync();
			await AppViewModel.Instance.Nav.Navigation.PopAsync();
		}

		/// <summary>
		/// Ready when the current real page is SitesPage, or a MultiModulesPage whose NavigationId
		/// equals RootId.
		/// </summary>
		public override async Task<bool> FrontwardNavigationPredicate()
		{
			var isMainPage             = false;
			var isCorrespondingMultiPage = false;
			if (Application.Current.MainPage is NavigationPage nav)
			{
				var currentPage = AppViewModel.Instance.GetCurrentRealPage();
				isMainPage = currentPage is SitesPage;
				if (currentPage is MultiModulesPage modulesPage &&
				    modulesPage.BindingContext is MultiModulesViewModel modulesPageVM)
				{
					isCorrespondingMultiPage = modulesPageVM.NavigationId.Equals(RootId);
				}
			}
			return await Task.FromResult(isMainPage || isCorrespondingMultiPage);
		}
	}
}
