/*
 * Builds the list of module tiles shown for one site and serves as the context that the
 * synchronization and dashboard managers work against. Loading resolves the site's root zone if it
 * is missing, then walks the module settings in their configured order with a GED entry appended.
 * For each enabled module it builds a tile, which is expandable for OPR sub-modules and for audit
 * modules, loads the tile, and publishes all tiles to Modules in one step. When a synchronization
 * starts, the site's bottom-to-top hierarchy is captured; the global reload compares it with the
 * new hierarchy and records any change in the navigation parameter returned on back navigation.
 */
using BatMobile;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Dashboard;
using BatMobile.Modules;
using BatMobile.Modules.Tiles;
using BatMobile.Services;
using BatMobile.Site;
using BatMobile.Site.Audit;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Site.GrillesCotation.Navigation;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Utils;
using BatMobile.SkeletonImpl.Synchronization;
using BatMobile.Structure.Models;
using BatMobile.Structure.Models.Affectations;
using SolbeRia.Annotations;
using SolbeRia.Annotations.Utils;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.PCL.SDK.Observable;

namespace BatMobile.Modules
{
    public class MultiModulesViewModel : PageSkeletonViewModelBase, ISingleSynchronizationContext, IDashboardContext
    {
        private readonly SiteModel _site;
        /// <summary>
        /// May be null from the constructor; LoadVMAsync fetches it from the site when null, and
        /// GlobalReloadAsync nulls it so the next load fetches it again.
        /// </summary>
        private ZoneModel _rootZone;
        /// <summary>
        /// Lower bound used when scanning the returned-data history for GDC results; starts at
        /// construction time and is moved forward after each GDC check in ReverseLoadVMAsync.
        /// </summary>
        private DateTime? _lastRefreshDate = null;
        /// <summary>
        /// Site trail ids captured when a synchronization starts; null means no capture is pending,
        /// and GlobalReloadAsync consumes and clears it.
        /// </summary>
        private List<string> _siteHierarchy;
        /// <summary>
        /// Created once for this site and handed back on back navigation, carrying
        /// HasSiteStructureChanged to the previous page.
        /// </summary>
        private SiteNavigationParameter _siteNavigationParameter;
        private bool _modulesMissing;

        public ObservableCollectionExtended<ApplicationModuleTileViewModelBase> Modules { get; set; }

        public override string Title => _site?.SiteInfos?.Name;

        public override string NavigationId => _site?.Id;

        public SynchronizationManager SynchronizationManager { get; set; }

        public DashboardManager DashboardManager { get; set; }

        public MultiModulesViewModel(SiteModel site, ZoneModel rootZone) : base(true)
        {
            _site = site;
            _siteNavigationParameter = new SiteNavigationParameter(_site.Id);
            _rootZone = rootZone;
            _lastRefreshDate = DateTime.UtcNow;
            // Both managers receive this instance as their context, so they call back into
            // CanSynchronize, GetContextSite and GetDashboardDataContextAsync.
            SynchronizationManager = new SynchronizationManager(this);
            DashboardManager = new DashboardManager(this);
            Modules = new ObservableCollectionExtended<ApplicationModuleTileViewModelBase>();
            
            SwitchToReservesCommand = new Command(async () => await SwitchToReservesAsync());
            ShowMissingModulesInformationCommand = new MutexAsyncCommand(async () => await ShowMissingModulesInformationAsync());
        }

        public string IdRoot => _site.Id;

        public bool ModulesMissing
        {
            get { return _modulesMissing; }
            set { _modulesMissing = value; OnPropertyChanged(nameof(ModulesMissing)); }
        }

        /// <summary>
        /// Reads true while a synchronization runs even if the base flag is false; the setter only
        /// changes the base flag, so setting false during a sync still reads true.
        /// </summary>
        public override bool IsLoading
        {
            get { return base.IsLoading || SynchronizationManager.IsSynchronizationRunning; }
            set { base.IsLoading = value; }
        }

        public Command SwitchToReservesCommand { get; private set; }
        public MutexAsyncCommand ShowMissingModulesInformationCommand { get; set; }

        /// <summary>
        /// Raises the loading flag while the missing-modules data loads, and clears it only after
        /// the popup task completes.
        /// </summary>
        private async Task ShowMissingModulesInformationAsync()
        {
            IsLoading = true;
            var missingMIVM = new MissingModulesInformationViewModel(_site);
            await missingMIVM.LoadVMAsync();

            await DisplayPopupService.Instance.ShowPopupAsync(new MissingModulesInformationsPopup(missingMIVM));
            IsLoading = false;
        }

        private async Task SwitchToReservesAsync()
        {
            // One access service instance is shared by the list view model and its section
            // presenter.
            var globalAS = new GlobalReserveAccessService(new ModuleContext());
            var vm = new ReservesListViewModel(globalAS, _site, new ListToSectionNavPresenter(_site, globalAS, null, _rootZone), null);
            var page = new ReservesListPage(vm, false);
            await AppViewModel.Instance.NavigateAsync(page);
        }

        /// <summary>
        /// Does not clear Modules itself; GlobalReloadAsync clears it before calling. The tile
        /// building runs on a background task, and Modules is touched only after that task
        /// finishes. The initData argument is not read.
        /// </summary>
        protected override async Task LoadVMAsync(INavigationParameter initData, System.Threading.CancellationToken ct = new System.Threading.CancellationToken())
        {
            if (_rootZone == null)
            {
                _rootZone = await _site.GetRootZoneAsync();
            }

            var modules = new List<ApplicationModuleTileViewModelBase>();

            await Task.Run(async () =>
            {
                // Sorted by each module's order position; GED is appended after sorting, so it is
                // evaluated last whatever its position.
                var settingsList = (await ApplicationModules.GetInstanceAsync()).ModuleStates.OrderBy(ms => ms.Module.GetModuleOrderPosition()).ToList();

                settingsList.Add(new ModuleSettings(ApplicationModule.GED));

                foreach (var settings in settingsList)
                {
                    // Each module gets its own context for its enabled check.
                    var moduleContext = new ModuleContext();

                    if (await settings.Module.IsEnabledAsync(_site, moduleContext))
                    {
                        ApplicationModuleTileViewModelBase moduleTileVM;

                        switch (settings.Module)
                        {
                            // OPR, OBVOBEX and GED share the defect tile. For OPR it may be replaced
                            // below by an expandable tile.
                            case ApplicationModule.OPR:
                            case ApplicationModule.OBVOBEX:
                            case ApplicationModule.GED:
                                moduleTileVM = new ApplicationDefectModuleTileViewModel(settings, _site, _rootZone);
                                break;

                            case ApplicationModule.GDC:
                                // Completion is computed later through this delegate, against the
                                // current root zone and the current load's cancellation token (the
                                // first load's one is cancelled once a page is pushed, so the
                                // recompute on return never ran).
                                moduleTileVM = new ApplicationModuleCompletableTileViewModel(settings, _site, _rootZone,
                                    async () => await _rootZone.ComputeCompletionAsync(_navigationToken.Token));
                                break;

                            default:
                                moduleTileVM = new Tiles.ApplicationModuleTileViewModel(settings, _site);
                                break;
                        }

                        // If the site has reserve modules, the defect tile built above is replaced
                        // by an expandable tile listing the default OPR module first, then the
                        // others sorted by name. For example, modules named B and A give [OPR, A,
                        // B]. With no reserve modules, the defect tile stays.
                        if (settings.Module == ApplicationModule.OPR)
                        {
                            var oprModules = await ReservesAccessor.GetReserveModulesByChantierAsync(_site.Id);
                            var oprSousModules = new List<OpenableSousModuleViewModel>(oprModules
                                .Select(resModule => new OpenableSousModuleViewModel(resModule, _site, _rootZone))
                                .OrderBy(m => m?.Name)
                                .ToList()
                            );

                            if (oprSousModules.Any())
                            {
                                oprSousModules.Insert(0, new OpenableSousModuleViewModel(ReserveModules.OprModule, _site,
                                    _rootZone));

                                moduleTileVM =
                                    new ApplicationModuleExpandableTileViewModel(settings, _site, oprSousModules);
                            }
                        }

                        // The audit tile lists the site's default audit module first, when one
                        // matches the id derived from the site id, followed by the remaining audit
                        // modules sorted by name. It replaces the tile chosen in the switch.
                        if (settings.Module == ApplicationModule.Audit)
                        {
                            var orderedAuditModules = new List<AuditModule>();
                            var auditModules = await _site.GetAuditModulesAsync();
                            var defaultAuditModule =
                                auditModules.FirstOrDefault(am => string.Equals(am.Id, AuditModule.GetDefaultAuditModuleId(_site.Id)));

                            if (defaultAuditModule != null)
                            {
                                // Removed from the fetched list so the default module does not
                                // appear again in the sorted remainder.
                                auditModules.Remove(defaultAuditModule);
                                orderedAuditModules.Add(defaultAuditModule);
                            }

                            orderedAuditModules.AddRange(auditModules.OrderBy(am => am?.GetName()));

                            moduleTileVM = new ApplicationModuleExpandableTileViewModel(settings, _site,
                                orderedAuditModules
                                    .Select(am => new OpenableSousModuleViewModel(am, _site, _rootZone))
                                    .ToList());
                        }

                        if (moduleTileVM != null)
                        {
                            // Each tile is loaded before it is collected, so tiles appear in
                            // Modules already loaded.
                            await moduleTileVM.LoadVMAsync();
                            modules.Add(moduleTileVM);
                        }
                    }
                }
            }, ct);

            Modules.AddRange(modules);
            // True whenever the tile count differs from the number of known application modules;
            // for example, 8 known modules with 6 enabled tiles gives true.
            ModulesMissing = !(ApplicationModuleExtensions.GetAllApplicationModules().Count() == Modules.Count);
        }

        /// <summary>
        /// Only the first completable tile, which is the one built for GDC, is refreshed. Its
        /// completion is recomputed only when the history holds GDC navigation results returned
        /// since the last refresh date. The date is then moved forward whether or not a recompute
        /// happened.
        /// </summary>
        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, System.Threading.CancellationToken ct = new System.Threading.CancellationToken())
        { 
            var gdcModule = Modules.OfType<ApplicationModuleCompletableTileViewModel>().FirstOrDefault();

            if (gdcModule != null)
            {
                var biens = AppViewModel.Instance.ReturnedDataHistory.GetFrom(_lastRefreshDate).OfType<GdcNavigationParameter>();

                if (biens.Any())
                {
                    await gdcModule.UpdateCompletion();
                }

                _lastRefreshDate = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Nulling the root zone and clearing the tiles makes LoadVMAsync rebuild everything from
        /// scratch. The site structure is re-initialized after the tiles are reloaded.
        /// </summary>
        public async Task GlobalReloadAsync()
        {
            _rootZone = null;
            Modules.Clear();
            await LoadVMAsync(null);

            await SitesStructureManager.LocalInstance.InitializeAsync(true);

            if (_siteHierarchy != null)
            {
                var currentSiteHierarchy = SitesStructureManager.LocalInstance.GetBottomToTopTrail(_site).Select(node => node.Id).ToList();
                // Ordered, element-by-element comparison: [zoneA, groupX, root] against [zoneA,
                // groupY, root] sets the flag to true, and identical trails set it to false.
                _siteNavigationParameter.HasSiteStructureChanged = !_siteHierarchy.SequenceEqual(currentSiteHierarchy);
                // Cleared so the next synchronization captures a fresh trail.
                _siteHierarchy = null;
            }
        }

        /// <summary>
        /// Called when the synchronization running state changes. It raises IsLoading because that
        /// getter depends on the sync state. The trail is captured only on the first notice of a
        /// running sync and is kept until GlobalReloadAsync consumes it.
        /// </summary>
        public void RefreshAfterSynchronizationRunningChanged()
        {
            OnPropertyChanged(nameof(IsLoading));

            if (SynchronizationManager.IsSynchronizationRunning && _siteHierarchy == null)
            {
                _siteHierarchy = new List<string>(SitesStructureManager.LocalInstance.GetBottomToTopTrail(_site).Select(node => node.Id));
            }
        }

        public override async Task<bool> NavigateBackAsync()
        {
            // Returns the site parameter so the previous page can react to
            // HasSiteStructureChanged.
            return await NavigateBackWithDataAsync(_siteNavigationParameter);
        }

       
        public async Task<IEnumerable<SiteModel>> GetDashboardDataContextAsync()
        {
            // Wraps the single site as a sequence; nothing is awaited, so the task completes
            // synchronously.
            return _site.AsEnumerable();
        }

        public bool CanSynchronize()
        { return true; }

        public SiteModel GetContextSite()
        {
            return _site;
        }
    }
}
