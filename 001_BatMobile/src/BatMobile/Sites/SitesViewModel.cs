/*
 * Drives the sites page, which shows the site groups and sites under the current SiteGroup as a
 * grid or as a tree, together with a breadcrumb trail, a favorites list, search filtering and
 * empty-state alerts. LoadVMAsync, GlobalReloadAsync and group navigation go through
 * UpdateVisibleItemsAsync. That method either rebuilds the current mode's list
 * (GetCurrentGridItemsListAsync or GetCurrentTreeAsync) or runs ApplySearch over it. Every tile is
 * obtained through GetSiteGroupTileViewModelAsync or GetSiteTileViewModelAsync, which share
 * _dataCache, so the grid, the tree and the favorites hold the same tile instances. Search filters
 * work from _savedFullGrid and _savedFullTree, so a mode must be loaded for the current group
 * before it is filtered; the _gridElementsLoaded and _treeElementsLoaded flags track this.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Breadcrumb;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Dashboard;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Database.Migration;
using BatMobile.Export;
using BatMobile.Modules;
using BatMobile.Services;
using BatMobile.Sites.Favorite;
using BatMobile.Site;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Site.Flags;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Utils;
using BatMobile.Skeleton.Users;
using BatMobile.Structure.Models;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Structure.View;
using BatMobile.Synchronization.SynchronizationHistory;
using BatMobile.Wording;
using BatMobile.SDK.Controls.Tile;
using BatMobile.SDK.ElementsVisualizer;
using BatMobile.ResourceNavigation;
using BatMobile.SDK.Search;
using BatMobile.SDK.Utils;
using BatMobile.SkeletonImpl.Authentication;
using BatMobile.SkeletonImpl.Settings;
using BatMobile.SkeletonImpl.Synchronization;
using BatMobile.SkeletonImpl.Users;
using MoreLinq;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Sites
{
    public class SitesViewModel : PageSkeletonViewModelBase, ISessionContext, IUserContext, IMultipleSynchronizationContext, ISettingsContext, IFetchable, IDashboardContext, IElementsVisualizationContext<TileViewModel>
    {
        public override string NavigationId => "Sites";
        /// <summary>
        /// Group whose children are displayed; starts at the root and is replaced by
        /// UpdateSiteGroupAsync, ReverseLoadVMAsync and RefreshAfterPurgeAsync before items are
        /// rebuilt, since the grid and tree builders read it.
        /// </summary>
        public SiteGroup SiteGroup { get; set; }

        public SessionManager SessionManager { get; set; }
        public UserManager UserManager { get; set; }
        public SynchronizationManager SynchronizationManager { get; set; }
        public SettingsManager SettingsManager { get; set; }
        public DashboardManager DashboardManager { get; set; }
        public ElementsVisualizationManager<TileViewModel> ElementsVisualizationManager { get; set; }
        /// <summary>
        /// Tile view models keyed by site or site-group id, shared by grid, tree and favorites;
        /// sites and groups share one dictionary, so lookups also check the tile type. Only
        /// GlobalReloadAsync clears it.
        /// </summary>
        private Dictionary<string, TileViewModel> _dataCache;
        /// <summary>
        /// Ids of SiteGroup's bottom-to-top trail, captured when a synchronization starts;
        /// RefreshCurrentSiteGroupIfNecessaryAsync compares it with the trail after reload and then
        /// resets it to null.
        /// </summary>
        private List<string> _siteGroupHierarchy;
        /// <summary>
        /// Unfiltered tree from the last tree load; ApplyTreeSearch always filters from this copy,
        /// so successive searches do not narrow each other.
        /// </summary>
        private Tree<TileViewModel> _savedFullTree;
        /// <summary>
        /// Unfiltered grid from the last grid load; ApplyGridSearch filters from it for the same
        /// reason.
        /// </summary>
        private List<TileViewModel> _savedFullGrid;
        /// <summary>
        /// Tell whether each mode's full list has been built for the current SiteGroup; they are
        /// reset on group change and global reload so that search and mode switching rebuild stale
        /// data.
        /// </summary>
        private bool _gridElementsLoaded;
        private bool _treeElementsLoaded;

        /// <summary>
        /// Handler instances kept in fields so the same handler is attached to every new site
        /// tile's IsFavoriteChanged and to FavoriteSites.CollectionChanged.
        /// </summary>
        private WeakEventHandler<EventArgs> _siteTileViewModelFavoriteChangedHandler;
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _sitesFavoriteCollectionChangedHandler;

        /// <summary>
        /// Favorite sites sorted by title; its items are the cached tile instances, which lets
        /// IsFavoriteChanged remove a tile by reference.
        /// </summary>
        public ObservableCollectionExtended<SiteTileViewModel> FavoriteSites { get; private set; }

        /// <summary>
        /// Computed, so the view only sees changes when RefreshEmptyAlerts or another
        /// OnPropertyChanged call raises them; every other DisplayEmpty* alert for the main list
        /// builds on this one.
        /// </summary>
        public bool DisplayEmptyAlert => !IsLoading && !SynchronizationManager.IsSynchronizationRunning && !ElementsVisualizationManager.IsAnyElements();
        public bool DisplayEmptyAlertSearch => DisplayEmptyAlert && SearchViewModel.IsSearching;
        /// <summary>
        /// Shown for an empty non-root group outside search; the root check makes it exclusive with
        /// DisplayEmptyAlertSynchro.
        /// </summary>
        public bool DisplayEmptySiteGroupAlert => DisplayEmptyAlert && !SearchViewModel.IsSearching && !SitesStructureManager.IsSiteGroupRoot(SiteGroup);

        /// <summary>
        /// Shown only at the root, outside search, and outside a demo session.
        /// </summary>
        public bool DisplayEmptyAlertSynchro => DisplayEmptyAlert && !SearchViewModel.IsSearching && !Session.IsDemoSession && SitesStructureManager.IsSiteGroupRoot(SiteGroup);

        /// <summary>
        /// Favorite alerts depend on FavoriteSites.Count instead of the visible elements, so they
        /// are raised from FavoriteSites_CollectionChanged and UpdateFavoriteSitesAsync.
        /// </summary>
        public bool DisplayEmptyFavoriteAlert => !IsLoading && !SynchronizationManager.IsSynchronizationRunning && FavoriteSites.Count == 0;
        public bool DisplayEmptyFavoriteAlertSearch => DisplayEmptyFavoriteAlert && SearchViewModel.IsSearching;
        /// <summary>
        /// Suppressed while DisplayEmptyAlertSynchro is true, so the two empty messages are not
        /// shown together.
        /// </summary>
        public bool DisplayEmptyFavoriteAlertData => DisplayEmptyFavoriteAlert && !SearchViewModel.IsSearching && !DisplayEmptyAlertSynchro;

        public MutexAsyncCommand SwitchToReservesCommand { get; private set; }
        public MutexAsyncCommand<SiteGroup> NavigateToSiteGroupCommand { get; private set; }

        /// <summary>
        /// The weak handler objects are created before FavoriteSites so the subscription below can
        /// use them; each manager receives this page as its context.
        /// </summary>
        public SitesViewModel() : base(true)
        {
            _dataCache = new Dictionary<string, TileViewModel>();
            SiteGroup = SitesStructureManager.GetRootSiteGroup();

            _siteTileViewModelFavoriteChangedHandler = new WeakEventHandler<EventArgs>(IsFavoriteChanged);
            _sitesFavoriteCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(FavoriteSites_CollectionChanged);
            FavoriteSites = new ObservableCollectionExtended<SiteTileViewModel>();
            FavoriteSites.CollectionChanged += _sitesFavoriteCollectionChangedHandler.Handler;

            // Init managers
            SessionManager = new SessionManager(this);
            UserManager = new UserManager(this);
            SynchronizationManager = new SynchronizationManager(this);
            SettingsManager = new SettingsManager(this);
            DashboardManager = new DashboardManager(this);
            ElementsVisualizationManager = new ElementsVisualizationManager<TileViewModel>(this, null);
            SwitchToReservesCommand = new MutexAsyncCommand(SwitchToReservesAsync);
            NavigateToSiteGroupCommand = new MutexAsyncCommand<SiteGroup>(UpdateSiteGroupAsync);

            InitDebugCommands();
        }

        /// <summary>
        /// Forces the next search or mode switch to rebuild both lists for the current SiteGroup.
        /// </summary>
        private void ResetLoadedFlags()
        {
            _gridElementsLoaded = _treeElementsLoaded = false;
        }

        /// <summary>
        /// SiteGroup is set before the flags are reset and the items are loaded, because the
        /// loaders read it; the breadcrumb update runs after loading. Used for forward navigation,
        /// back navigation, breadcrumb jumps and the fallbacks to the root.
        /// </summary>
        private async Task UpdateSiteGroupAsync(SiteGroup siteGroup)
        {
            IsLoading = true;

            SiteGroup = siteGroup;
            ResetLoadedFlags();
            await UpdateVisibleItemsAsync();
            UpdateBreadcrumb(siteGroup);
            OnPropertyChanged(nameof(DisplayEmptySiteGroupAlert));

            IsLoading = false;
        }

        /// <summary>
        /// Three cases: the root empties the trail; a group already in the trail cuts everything
        /// after it; any other group rebuilds the trail from its parents. Finally only the level
        /// matching siteGroup is flagged IsLast.
        /// </summary>
        private void UpdateBreadcrumb(SiteGroup siteGroup)
        {
            if (SitesStructureManager.IsSiteGroupRoot(siteGroup))
            {
                ElementsVisualizationManager.Levels.Clear();
            }
            else if (ElementsVisualizationManager.Levels.Any(bl => bl.Id == siteGroup.Id))
            {
                var levelToStop = ElementsVisualizationManager.Levels.FirstOrDefault(bl => bl.Id == siteGroup.Id);
                if (levelToStop != null)
                {
                    var index = ElementsVisualizationManager.Levels.IndexOf(levelToStop);
                    // Keeps levels up to and including index, e.g. levels [A, B, C] with target B:
                    // index 1, SkipLast(3 - 1 - 1 = 1) gives [A, B].
                    List<BreadcrumbLevel> playList = Enumerable.SkipLast(ElementsVisualizationManager.Levels, ElementsVisualizationManager.Levels.Count - index - 1).ToList();
                    ElementsVisualizationManager.Levels.Clear();
                    ElementsVisualizationManager.Levels.AddRange(playList);
                }
            }
            else
            {
                // The group is not in the current trail, for example when reached from the tree
                // view, so the trail is rebuilt from its parents, reversed and added in that
                // order, ending with siteGroup.
                ElementsVisualizationManager.Levels.Clear();
                IEnumerable<SiteGroup> parents = SitesStructureManager.LocalInstance.GetParents(siteGroup.Id).Reverse();
                foreach (var parent in parents)
                {
                    // The root has no breadcrumb level, which matches the empty trail used for the
                    // root above.
                    if (!SitesStructureManager.IsSiteGroupRoot(parent))
                    {
                        ElementsVisualizationManager.Levels.Add(new BreadcrumbLevel(parent.Id, parent.Name));
                    }
                }
                ElementsVisualizationManager.Levels.Add(new BreadcrumbLevel(siteGroup.Id, siteGroup.Name));
            }
            ElementsVisualizationManager.Levels.ForEach(bl => bl.IsLast = bl.Id == siteGroup.Id);
        }

        /// <summary>
        /// Subcontractors get a flat list of every available site, whatever the SiteGroup. Other
        /// users get the direct children of SiteGroup: groups first, then sites, each part sorted
        /// by title, e.g. groups [Paris, Lyon] and site [Annecy] give Lyon, Paris, Annecy. The
        /// result also becomes _savedFullGrid for search.
        /// </summary>
        private async Task<IEnumerable<TileViewModel>> GetCurrentGridItemsListAsync()
        {
            _savedFullGrid = new List<TileViewModel>();
            if (Session.CurrentUser.IsSubcontractor())
            {
                var subcontractorSites = SitesStructureManager.LocalInstance.GetAllAvailableSites();
                var sites = new List<SiteTileViewModel>();
                // Tile creation runs through Task.Run, off the calling context.
                await Task.Run(async () =>
                {
                    await subcontractorSites.ForEachAsync(async site => sites.Add(await GetSiteTileViewModelAsync(site, false)));
                });
                _savedFullGrid.AddRange(sites.OrderBy(site => site.Title).ToList());
            }
            else
            {
                IEnumerable<ISavable> currentItems = SitesStructureManager.LocalInstance.GetChildren(SiteGroup.Id);

                var siteGroups = new List<SiteGroupTileViewModel>();

                await Task.Run(async () =>
                {
                    await currentItems.OfType<SiteGroup>().ForEachAsync(async siteGroup =>
                    {
                        SiteGroupTileViewModel siteGroupTileViewModel = await GetSiteGroupTileViewModelAsync(siteGroup, false);
                        // A null tile means the user cannot access the group, so it is left out of
                        // the grid; site tiles get no such check here.
                        if (siteGroupTileViewModel != null)
                        {
                            siteGroups.Add(siteGroupTileViewModel);
                        }
                    });
                });

                var sites = new List<SiteTileViewModel>();

                await Task.Run(async () =>
                {
                    await currentItems.OfType<SiteModel>().ForEachAsync(async site => sites.Add(await GetSiteTileViewModelAsync(site, false)));
                });

                var sortedElements = siteGroups.OrderBy(siteGroup => siteGroup.Title).Concat<TileViewModel>(sites.OrderBy(tile => tile.Title)).ToList();
                _savedFullGrid.AddRange(sortedElements);
            }
            return _savedFullGrid;
        }

        private async Task<IEnumerable<INode<TileViewModel>>> GetCurrentTreeItemsListAsync()
        {
            // Returns only the top-level nodes of the current tree; the nested nodes stay inside
            // them.
            return (await GetCurrentTreeAsync()).Cast<INode<TileViewModel>>().ToList();
        }

        private async Task<Tree<TileViewModel>> GetCurrentTreeAsync()
        {
            // Subcontractors get a new empty tree, and _savedFullTree is left as it was.
            if (Session.CurrentUser.IsSubcontractor()) return new Tree<TileViewModel>();
            _savedFullTree = new Tree<TileViewModel>();
            var sitesTreeHelper = new SitesTreeHelper(SitesStructureManager.LocalInstance);
            await Task.Run(async () =>
            {
                // Both factories go through the tile cache, so the tree reuses tiles already
                // created for the grid or the favorites.
                await sitesTreeHelper.BuildTreeNavigationRecursivelyAsync(SiteGroup, _savedFullTree, async siteGroup => await GetSiteGroupTileViewModelAsync(siteGroup, false), async site => await GetSiteTileViewModelAsync(site, false));
            });
            return _savedFullTree;
        }

        /// <summary>
        /// Collects every descendant site of SiteGroup whose opening infos allow opening, picks the
        /// reserve access service by user role, and navigates to the reserves list for those sites.
        /// </summary>
        private async Task SwitchToReservesAsync()
        {
            var possibleSites = SitesStructureManager.LocalInstance.GetAllChildren(SiteGroup.Id).OfType<SiteModel>().ToList();
            var availableSites = await possibleSites.WhereAsync(async ps =>
            {
                var siteOpeningInfosAsync = await SiteHelper.GetSiteOpeningInfosAsync(ps);
                return siteOpeningInfosAsync.CanBeOpened;
            });
            IReserveAccessService reserveAccessService = !Session.CurrentUser.IsSubcontractor() ? new GlobalReserveAccessService(new ModuleContext()) : new SubcontractorGlobalReserveAccessService(new ModuleContext());
            ReservesSiteListViewModel vm = new ReservesSiteListViewModel(reserveAccessService, availableSites.ToList(), null);
            ReservesListPage page = new ReservesListPage(vm);
            await AppViewModel.Instance.NavigateAsync(page);
        }

        protected override void OnLoaded()
        {
            // The empty alerts are raised again when the page loads, since their inputs may have
            // changed while it was away.
            base.OnLoaded();
            RefreshEmptyAlerts();
        }

        /// <summary>
        /// The structure is initialized before items and favorites are built from it, and the
        /// session begins after that. Background fetching and export polling start only outside
        /// demo sessions. A notification navigation runs last, once the page is populated.
        /// </summary>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = new CancellationToken())
        {
            await SitesStructureManager.LocalInstance.InitializeAsync(true);
            await UpdateVisibleItemsAsync();
            await UpdateFavoriteSitesAsync();
            await SessionManager.BeginSessionAsync();
            if (!Session.IsDemoSession)
            {
                LaunchFetchSitesSequencesCycle();
                ExportPipelinesFetchService.Instance.Start();
            }

            // Case of notification navigation
            if (initData is ResourceNavigationParameter navigationParameter)
            {
                await AppViewModel.Instance.LaunchNavigation(navigationParameter.ResourceNavigator);
            }
        }

        /// <summary>
        /// A search is applied only when searching with a non-blank confirmed word; otherwise the
        /// full list for the current mode is rebuilt.
        /// </summary>
        protected async Task UpdateVisibleItemsAsync()
        {
            ElementsVisualizationManager.ClearElements();
            if (SearchViewModel.IsSearching && !string.IsNullOrWhiteSpace(SearchViewModel.ConfirmedSearchWord))
            {
                await ApplySearch(SearchViewModel.ConfirmedSearchWord);
            }
            else
            {
                await UpdateModeElementsAsync();
            }
        }

        /// <summary>
        /// With visualUpdate false, only the saved full list and the loaded flag are refreshed,
        /// which ApplySearch uses before filtering. Grid items replace the displayed elements, but
        /// tree items are appended, so callers clear the elements first.
        /// </summary>
        protected async Task UpdateModeElementsAsync(bool visualUpdate = true)
        {
            if (ElementsVisualizationManager.Mode == VisualizationMode.Grid)
            {
                IEnumerable<TileViewModel> gridItems = await GetCurrentGridItemsListAsync();
                if (visualUpdate)
                {
                    ElementsVisualizationManager.UpdateElements(gridItems);
                }
                _gridElementsLoaded = true;
            }
            else if (ElementsVisualizationManager.Mode == VisualizationMode.Tree)
            {
                IEnumerable<INode<TileViewModel>> treeItems = await GetCurrentTreeItemsListAsync();
                if (visualUpdate)
                {
                    ElementsVisualizationManager.TreeElements.AddRange(treeItems);
                }
                _treeElementsLoaded = true;
            }
        }

        /// <summary>
        /// Handles data returned by a child page, then scans cached tiles for missing photos. A
        /// single-site synchronization error shows a popup, returns to the root and reloads
        /// everything, then returns before the photo scan.
        /// </summary>
        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = new CancellationToken())
        {
            if (returnedData is SingleSiteSynchroParameter synchroReturnedData)
            {
                await DisplayPopupService.Instance.ShowPopupAsync(new SingleSiteSynchroErrorPopup(synchroReturnedData));
                SiteGroup = SitesStructureManager.GetRootSiteGroup();
                await GlobalReloadAsync();
                return;
            }
            else if (returnedData is SiteNavigationParameter siteIdParameter && _dataCache.TryGetValue(siteIdParameter.SiteId, out var tileVM) && tileVM is SiteTileViewModel siteTileVM)
            {
                // Refresh site tile status
                await RefreshSiteSynchronizationStateAsync(siteTileVM);
                if (siteIdParameter.HasSiteStructureChanged)
                {
                    // Levels are cleared so UpdateBreadcrumb rebuilds the whole trail. The group
                    // shown is the last element of the reversed parent list, or the root when the
                    // site has no parents.
                    var currentSiteHierarchy = SitesStructureManager.LocalInstance.GetParents(siteTileVM.Site.Id).Reverse().ToList();
                    ElementsVisualizationManager.Levels.Clear();
                    await UpdateSiteGroupAsync(currentSiteHierarchy.Any() ? currentSiteHierarchy.Last() : SitesStructureManager.GetRootSiteGroup());
                }
            }
            else if (returnedData is SitesIdNavigationParameter sitesIdParameter)
            {
                // Each status update reads only cached tiles, and all of them run concurrently.
                await Task.WhenAll(sitesIdParameter.ListSitesId.Select(siteId => UpdateSiteStatusAsync(siteId)).ToList());
            }
            // The cache is scanned in the background with cancellation checks, and RefreshPhoto
            // runs after the await on the caller's context; a cancellation ends the method with an
            // OperationCanceledException.
            HashSet<TileViewModel> tilestoRefreshPhoto = new HashSet<TileViewModel>();
            await Task.Run(() =>
            {
                foreach (var tileVM in _dataCache.Values)
                {
                    ct.ThrowIfCancellationRequested();
                    if (tileVM is PhotoTileViewModelBase photoTileVM && !photoTileVM.IsPhotoAvailable)
                    {
                        tilestoRefreshPhoto.Add(tileVM);
                    }
                }
            }, ct);
            foreach (var tile in tilestoRefreshPhoto)
            {
                tile.RefreshPhoto();
            }
        }

        /// <summary>
        /// Recomputes the site's state, then the state of each parent group whose tile is cached,
        /// so visible group tiles follow the change; uncached parents are skipped.
        /// </summary>
        protected async Task RefreshSiteSynchronizationStateAsync(SiteTileViewModel siteTileVM)
        {
            await siteTileVM.ComputeSiteSynchronizationStateAsync();
            var parents = SitesStructureManager.LocalInstance.GetParents(siteTileVM.Site.Id);
            // A null or empty parent list means no group tile needs updating.
            if (parents?.Any() != true) return;
            foreach (var parent in parents)
            {
                if (_dataCache.TryGetValue(parent.Id, out var tileVM) && tileVM is SiteGroupTileViewModel parentVM)
                {
                    await parentVM.ComputeSynchronizationStateAsync(SitesStructureManager.LocalInstance);
                }
            }
        }
        /// <summary>
        /// Returns to the root when the trail captured at synchronization start differs from the
        /// current one, e.g. captured [g3, g2, root] and now [g3, g5, root], or when the session is
        /// switching space. The snapshot is reset either way so the next synchronization captures a
        /// new one.
        /// </summary>
        protected async Task RefreshCurrentSiteGroupIfNecessaryAsync()
        {
            var refreshNeeded = false;
            if (_siteGroupHierarchy != null)
            {
                var currentSiteGroupHierarchy = SitesStructureManager.LocalInstance.GetBottomToTopTrail(SiteGroup).Select(node => node.Id).ToList();
                if (!_siteGroupHierarchy.SequenceEqual(currentSiteGroupHierarchy))
                {
                    refreshNeeded = true;
                }
                _siteGroupHierarchy = null;
            }
            if (SessionManager?.IsSwitchingSpace == true)
            {
                refreshNeeded = true;
            }
            if (refreshNeeded)
            {
                await UpdateSiteGroupAsync(SitesStructureManager.GetRootSiteGroup());
            }
        }


        protected override async Task UnloadAsync()
        {
            // The fetch cycle is cancelled without awaiting; every cached tile is unloaded before
            // the last-use date is recorded.
            await base.UnloadAsync();
            CancelBackgroundTaskMessage();
            foreach (var tileVM in _dataCache.Values)
            {
                await tileVM.UnloadAsync();
            }
            await SynchronizationManager?.UpdateLastUseDateAsync();
        }

        /// <summary>
        /// Stops the background fetch cycle that LaunchFetchSitesSequencesCycle started for this page.
        /// </summary>
        private void CancelBackgroundTaskMessage()
        {
            // The returned task is discarded, so cancellation finishes in the background.
            _ = FetchSitesSequencesService.Instance.CancelCurrentFetchCycleAsync();
        }

        /// <summary>
        /// Raises every computed empty-state property, since none of them notifies by itself.
        /// </summary>
        protected void RefreshEmptyAlerts()
        {
            OnPropertyChanged(nameof(DisplayEmptyAlert));
            OnPropertyChanged(nameof(DisplayEmptyAlertSearch));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlert));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlertSearch));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlertData));
            OnPropertyChanged(nameof(DisplayEmptyAlertSynchro));
            OnPropertyChanged(nameof(DisplayEmptySiteGroupAlert));
        }

        /// <summary>
        /// The access check runs before the cache lookup, so even a cached group returns null once
        /// access is lost. With cacheExclusively true, a missing tile gives null instead of a new
        /// one. A new tile computes its synchronization state before it is cached.
        /// </summary>
        public async Task<SiteGroupTileViewModel> GetSiteGroupTileViewModelAsync(SiteGroup siteGroup, bool cacheExclusively = false)
        {
            if (await SitesStructureManager.LocalInstance.CanAccessAsync(siteGroup))
            {
                if (_dataCache.TryGetValue(siteGroup.Id, out var tileVM)
                    && tileVM is SiteGroupTileViewModel siteTileVM)
                {
                    return siteTileVM;
                }

                if (!cacheExclusively)
                {
                    var siteGroupTileViewModel = new SiteGroupTileViewModel(siteGroup);
                    await siteGroupTileViewModel.ComputeSynchronizationStateAsync(SitesStructureManager.LocalInstance);
                    // Dictionary.Add throws if the id is already present, which here only happens
                    // when that id is cached with another tile type.
                    _dataCache.Add(siteGroup.Id, siteGroupTileViewModel);
                    return siteGroupTileViewModel;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike groups, sites get no access check. A new tile is cached after its state is
        /// computed, then refreshed for the current visualization mode.
        /// </summary>
        public async Task<SiteTileViewModel> GetSiteTileViewModelAsync(SiteModel site, bool cacheExclusively = false)
        {
            if (_dataCache.TryGetValue(site.Id, out var tileVM)
                && tileVM is SiteTileViewModel siteTileVM)
            {
                return siteTileVM;
            }

            if (!cacheExclusively)
            {
                var siteTileViewModel = new SiteTileViewModel(site);
                await siteTileViewModel.ComputeSiteSynchronizationStateAsync();
                _dataCache.Add(site.Id, siteTileViewModel);
                await siteTileViewModel.RefreshWithParamsAsync(ElementsVisualizationManager.Mode);
                // The subscription happens only on creation, and later calls return the cached
                // tile early, so each tile gets the handler once.
                siteTileViewModel.IsFavoriteChanged += _siteTileViewModelFavoriteChangedHandler.Handler;
                return siteTileViewModel;
            }

            return null;
        }

        public IEnumerable<TileViewModel> GetCacheItems() => _dataCache.Values;

        public void UpdateMigrationState(bool migrationFinished)
        {
            // The loading message is shown while the migration runs and set to null once it has
            // finished.
            LoadingMessage = migrationFinished ? null : Wording.Skeleton.dataUpdate;
        }

        /// <summary>
        /// Clears the loaded flags, the serialization cache and the tile cache so every tile is
        /// rebuilt from reinitialized structure data. Items, breadcrumb and favorites are then
        /// rebuilt in that order. The trail check may then move to the root, and the fetch cycle
        /// restarts with waiting first.
        /// </summary>
        public async Task GlobalReloadAsync()
        {
            IsLoading = true;
            _gridElementsLoaded = false;
            _treeElementsLoaded = false;
            SerializationCache.Instance.Flush();
            _dataCache.Clear();
            await SitesStructureManager.LocalInstance.InitializeAsync(true);
            await UpdateVisibleItemsAsync();
            UpdateBreadcrumb(SiteGroup);
            await UpdateFavoriteSitesAsync();
            await RefreshCurrentSiteGroupIfNecessaryAsync();
            CustomColor = await AppViewModel.Instance.UpdateAppColorAsync(Session);
            LaunchFetchSitesSequencesCycle(true);
            IsLoading = false;
        }

        /// <summary>
        /// Inside a group, moves up to the parent, or to the root when no group parent is found,
        /// and returns false; at the root the result comes from logging out.
        /// </summary>
        public override async Task<bool> NavigateBackAsync()
        {
            if (!SitesStructureManager.IsSiteGroupRoot(SiteGroup))
            {
                SiteGroup parentGroup = null;
                if (SitesStructureManager.LocalInstance.TryGetParent(SiteGroup.Id, out ISavable parent) && parent is SiteGroup parentSiteGroup)
                {
                    parentGroup = parentSiteGroup;
                }
                await UpdateSiteGroupAsync(parentGroup ?? SitesStructureManager.GetRootSiteGroup());
                return false;
            }

            return await SessionManager.LogoutAsync();
        }

        /// <summary>
        /// Schedules background fetching for the ids of all available sites; the returned task is
        /// not awaited. Demo sessions never fetch.
        /// </summary>
        public void LaunchFetchSitesSequencesCycle(bool waintingFirst = false)
        {
            if (!Session.IsDemoSession)
            {
                IEnumerable<string> siteIds = SitesStructureManager.LocalInstance.GetAllAvailableSites().Select(s => s.Id).ToList();
                FetchSitesSequencesService.Instance.LaunchNewFetchSitesSequencesCycleAsync(siteIds, this, waintingFirst);
            }
        }

        /// <summary>
        /// Unknown ids and sites without a cached tile are ignored, because the lookup uses
        /// cacheExclusively and never creates a tile.
        /// </summary>
        public async Task UpdateSiteStatusAsync(string siteId)
        {
            var site = SitesStructureManager.LocalInstance.GetAllAvailableSites().FirstOrDefault(s => s.Id == siteId);
            if (site != null)
            {
                var siteVM = await GetSiteTileViewModelAsync(site, true);
                if (siteVM != null)
                {
                    await RefreshSiteSynchronizationStateAsync(siteVM);
                }
            }
        }

        /// <summary>
        /// Returns an open copy of sourceTree that keeps each node whose title matches and each
        /// subtree with a kept descendant. Example: group North with sites Alpha and Beta,
        /// searching beta, keeps North containing only Beta. A group whose own title matches is
        /// kept with its filtered children, which may be none.
        /// </summary>
        private Tree<TileViewModel> BuildTreeWithSearchRecursively(Tree<TileViewModel> sourceTree, string searchingWord)
        {
            var resultTree = new Tree<TileViewModel>(sourceTree.Data) { IsOpen = true };
            foreach (var node in sourceTree.OfType<INode<TileViewModel>>().ToList())
            {
                (bool isNodeValid, INode<TileViewModel> node) t = (SearchService.ConfirmSearch(node.Data.Title, searchingWord), null);
                if (node is Tree<TileViewModel> nodeAsTree)
                {
                    var childrenSearchActive = BuildTreeWithSearchRecursively(nodeAsTree, searchingWord);
                    t = (t.isNodeValid || childrenSearchActive.Any(), childrenSearchActive);
                }
                else t.node = new Leaf<TileViewModel>(node.Data);
                // Node has at least an active child or matches the search
                if (t.isNodeValid)
                {
                    resultTree.Add(t.node);
                }
            }
            return resultTree;
        }

        /// <summary>
        /// Every saved tile receives the word before filtering, and the filter matches on each
        /// tile's global description, not only its title.
        /// </summary>
        private void ApplyGridSearch(string searchingWord)
        {
            ElementsVisualizationManager.ClearElements();
            _savedFullGrid.ForEach(tile => tile.SearchingWord = searchingWord);
            var listfiltered = SearchService.FilterList(searchingWord, _savedFullGrid, tile => tile.GetGlobalDescription());
            ElementsVisualizationManager.UpdateElements(listfiltered);
        }

        /// <summary>
        /// The word is set on the saved tree's nodes; a blank word restores the unfiltered tree,
        /// anything else goes through the recursive filter.
        /// </summary>
        private void ApplyTreeSearch(string searchingWord)
        {
            _savedFullTree.GetChildren(false).OfType<INode<TileViewModel>>().ForEach(node => node.Data.SearchingWord = searchingWord);
            ElementsVisualizationManager.TreeElements.Clear();
            if (string.IsNullOrWhiteSpace(searchingWord))
            {
                ElementsVisualizationManager.TreeElements.AddRange(_savedFullTree.Cast<INode<TileViewModel>>());
            }
            else
            {
                // Build recursively the tree for the search, it will keep nodes that match it
                var treeToApply = BuildTreeWithSearchRecursively(_savedFullTree, searchingWord);
                ElementsVisualizationManager.TreeElements.AddRange(treeToApply.Cast<INode<TileViewModel>>());
            }
        }

        /// <summary>
        /// The current mode's full data is loaded first without display. Every mode already loaded
        /// for this group is then filtered, e.g. grid mode with the tree loaded earlier filters
        /// both, so a later mode switch shows consistent results.
        /// </summary>
        public async override Task ApplySearch(string searchingWord)
        {
            IsLoading = true;

            if (!IsCurrentModeLoaded())
            {
                await UpdateModeElementsAsync(false);
            }

            if (_gridElementsLoaded)
            {
                ApplyGridSearch(searchingWord);
            }
            if (_treeElementsLoaded)
            {
                ApplyTreeSearch(searchingWord);
            }
            RefreshEmptyAlerts();
            IsLoading = false;
        }

        public async Task<IEnumerable<SiteModel>> GetDashboardDataContextAsync()
        {
            // Gives the dashboard every descendant site of the current group, not only its direct
            // children.
            return SitesStructureManager.LocalInstance.GetAllChildren(SiteGroup.Id).OfType<SiteModel>().ToList();
        }

        /// <summary>
        /// This gate and the logout, space-switch and user-edit gates are blocked while a
        /// synchronization runs; RefreshAfterSynchronizationRunningChanged re-evaluates the
        /// matching commands.
        /// </summary>
        public bool CanOpenSettings() => !SynchronizationManager.IsSynchronizationRunning;

        public async Task RefreshAfterPurgeAsync()
        {
            SiteGroup = SitesStructureManager.GetRootSiteGroup();
            await GlobalReloadAsync();
        }

        public bool CanLogout() => !SynchronizationManager.IsSynchronizationRunning;

        public bool CanSwitchSpace() => !SynchronizationManager.IsSynchronizationRunning;

        public void SetLoadingState(bool loadingState) => IsLoading = loadingState;

        public SynchronizationManager GetSynchronizationContextManager() => SynchronizationManager;

        public bool CanEditUser() => !SynchronizationManager.IsSynchronizationRunning;

        public IEnumerable<string> GetContextualItemIds()
        {
            // Null at the root; otherwise the ids of every descendant of SiteGroup, skipping null
            // entries.
            return SitesStructureManager.IsSiteGroupRoot(SiteGroup) ? null : SitesStructureManager.LocalInstance.GetAllChildren(SiteGroup.Id).Where(doc => doc != null).Select(doc => doc.Id).ToList();
        }

        public bool CanSynchronize() => true;

        /// <summary>
        /// Re-raises the alerts and the command gates. When a synchronization starts for a
        /// non-subcontractor and no snapshot is pending, the current trail is captured for
        /// RefreshCurrentSiteGroupIfNecessaryAsync.
        /// </summary>
        public void RefreshAfterSynchronizationRunningChanged()
        {
            RefreshEmptyAlerts();

            SettingsManager.OpenSettingsCommand?.ChangeCanExecute();
            SessionManager.LogoutCommand?.ChangeCanExecute();
            UserManager.OpenUserEditionCommand?.ChangeCanExecute();

            if (!Session.CurrentUser.IsSubcontractor() && SynchronizationManager.IsSynchronizationRunning && _siteGroupHierarchy == null)
            {
                _siteGroupHierarchy = new List<string>(SitesStructureManager.LocalInstance.GetBottomToTopTrail(SiteGroup).Select(node => node.Id));
            }
        }

        /// <summary>
        /// The &amp;&amp; pairs bind before ||, so this is true when the active mode's own flag is
        /// set.
        /// </summary>
        private bool IsCurrentModeLoaded() => ElementsVisualizationManager.Mode == VisualizationMode.Grid && _gridElementsLoaded ||
                                                ElementsVisualizationManager.Mode == VisualizationMode.Tree && _treeElementsLoaded;
        /// <summary>
        /// After a display-mode switch, items are rebuilt only if the new mode has not been loaded
        /// for this group; otherwise the existing elements are kept.
        /// </summary>
        public async Task UpdateFromSwitchAsync()
        {
            IsLoading = true;

            if (!IsCurrentModeLoaded())
            {
                await UpdateVisibleItemsAsync();
            }
            IsLoading = false;
        }

        public async Task JumpToRootAsync()
        {
            await UpdateSiteGroupAsync(SitesStructureManager.GetRootSiteGroup());
        }

        public bool CanJumpToRoot() => true;

        public async Task JumpBackToElementAsync(BreadcrumbLevel level)
        {
            // The group is reloaded by the level's id; a null result leaves the current view
            // unchanged.
            SiteGroup siteGroup = await SiteGroupsAccessor.GetSiteGroupAsync(level.Id);
            if (siteGroup != null)
            {
                await UpdateSiteGroupAsync(siteGroup);
            }
        }

        /// <summary>
        /// Subcontractors see a flat list of sites, so they get no breadcrumb and no display-mode
        /// switch.
        /// </summary>
        public bool IsBreadcrumbVisible() => !Session.CurrentUser.IsSubcontractor();

        public bool CanSwitchDisplayMode() => !Session.CurrentUser.IsSubcontractor();

        private void FavoriteSites_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlert));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlertData));
        }

        /// <summary>
        /// On becoming a favorite, the whole list is rebuilt from stored favorites so it stays
        /// sorted; on unfavoriting, the tile is removed by reference, which works because
        /// FavoriteSites holds the cached instances.
        /// </summary>
        private async void IsFavoriteChanged(object sender, EventArgs e)
        {
            if (sender is SiteTileViewModel vm)
            {
                if (vm.IsFavorite)
                {
                    await UpdateFavoriteSitesAsync();
                }
                else
                {
                    FavoriteSites.Remove(vm);
                }
            }
        }

        /// <summary>
        /// The list is cleared first, so a null favorites model leaves it empty. Stored ids that
        /// are not among the available sites are dropped, and tiles are created when not cached,
        /// since cacheExclusively keeps its default of false.
        /// </summary>
        private async Task UpdateFavoriteSitesAsync()
        {
            FavoriteChantiers favoriteSitesModel = await FavoriteChantiers.GetCurrentUserFavoriteChantiersAsync();
            FavoriteSites.Clear();
            if (favoriteSitesModel != null)
            {
                var actualFavoriteSites = SitesStructureManager.LocalInstance.GetAllAvailableSites().Where(site => favoriteSitesModel.ActualFavorites.Contains(site.Id)).ToList();
                var favoriteSiteVMs = new List<SiteTileViewModel>();
                await Task.Run(async () =>
                {
                    await actualFavoriteSites.ForEachAsync(async site => favoriteSiteVMs.Add(await GetSiteTileViewModelAsync(site)));
                });
                FavoriteSites.AddRange(favoriteSiteVMs.OrderBy(site => site.Title));
            }
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlert));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlertData));
        }

        #region Debug

        public MutexAsyncCommand OpenReleaseNotesCommand { get; private set; }
        public MutexAsyncCommand ExportDataFolderCommand { get; private set; }
        public MutexAsyncCommand DeleteDatabaseCommand { get; private set; }

        public MutexAsyncCommand TestMigrationCommand { get; private set; }

        public MutexAsyncCommand ErrorSynchroCommand { get; private set; }

        /// <summary>
        /// Creates the debug commands: release notes, data export, database deletion, attachment
        /// migration and synchronization history.
        /// </summary>
        private void InitDebugCommands()
        {
            OpenReleaseNotesCommand = new MutexAsyncCommand(async () => await Skeleton.ApplicationServices.DisplayReleaseNotes(ReleaseNotesViewModel.LatestInteractiveReleaseNotes));
            ExportDataFolderCommand = new MutexAsyncCommand(ExportDataFolderAsync);
            DeleteDatabaseCommand = new MutexAsyncCommand(DeleteDatabaseAsync);
            TestMigrationCommand = new MutexAsyncCommand(async () => await GedAttachmentsMigrator.UpdateFilesAttachmentsBlobs());
            ErrorSynchroCommand = new MutexAsyncCommand(async () => await AppViewModel.Instance.NavigateAsync(new SynchronizationHistory.SynchronizationHistoryPage(new SynchronizationHistoryViewModel())));
        }

        /// <summary>
        /// The database is closed before its file is deleted; the confirmation message appears only
        /// after both steps complete.
        /// </summary>
        private async Task DeleteDatabaseAsync()
        {
            try
            {
                if (UserSpaceDatabaseManager.Instance != null)
                {
                    await UserSpaceDatabaseManager.Instance.CloseDatabaseAsync();
                    await IOHelper.DeleteFile(UserSpaceDatabaseManager.Instance.GetDatabaseFilePath());
                    await Messager.MessageAsync("Database supprimée", "", "Ok");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Android only, and only once storage permission is granted. An existing export folder is
        /// deleted, then the app data and temp directories are both copied into it.
        /// </summary>
        public async Task ExportDataFolderAsync()
        {
            if (Device.RuntimePlatform == "Android")
            {
                bool reusAccess = await Permissions.RequestExternalStoragePermission();
                if (reusAccess)
                {
                    string targetPath = "/storage/emulated/0/Android/data/com.example.mobileapp/files/Export";
                    if (await IOHelper.CheckFolderExists(targetPath))
                    {
                        await IOHelper.DeleteFolder(targetPath);
                    }
                    await IOHelper.CopyFolder(PathFactoryBase.CurrentAppDataDirectory, targetPath, true);
                    await IOHelper.CopyFolder(PathFactoryBase.TempDirectory, targetPath, true);
                    await Messager.MessageAsync("Export Data", "Done !", "Close");
                }
            }

        }

        #endregion
    }
}
