/*
 * Drives the main page, which shows the user's sites as tiles. It loads the tiles from MainModel
 * on a background task and keeps a favorites subset in step with each tile's favorite flag. On
 * first load in a regular session it checks the app version and migration state, which may show
 * release notes or a migration popup. It then applies migrator rules, clears the temp directory
 * and starts a background fetch cycle over the loaded site IDs. Global reload, search and
 * synchronization rebuild Sites, and the collection-change handlers rebuild FavoriteSites from it.
 * The Display* flags combine loading, synchronization and search state to choose which empty-list
 * message shows.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BatMobile.Database;
using BatMobile.Database.Migration;
using BatMobile.Modules;
using BatMobile.ResourceNavigation;
using BatMobile.SDK;
using BatMobile.SDK.Search;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Site;
using BatMobile.Site.Flags;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Settings;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.PreSynchronization;
using BatMobile.Skeleton.Users;
using BatMobile.SkeletonImpl.Settings;
using BatMobile.SkeletonImpl.Synchronization;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Observable;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;
using Application = Xamarin.Forms.Application;
using SolbeRia.XForms.SDK.Utils;

#endregion

namespace BatMobile.Main
{
    /// <summary>
    /// Also serves as settings launcher, fetch target and synchronization context: it passes itself
    /// to SynchronizationManager, MigrationViewModel, the settings view model and the fetch
    /// service.
    /// </summary>
    public class MainViewModel : PageSkeletonViewModelBase, ISettingsLauncher, IFetchable, ISynchronizationContext
    {
        private ObservableCollectionExtended<SiteTileViewModel> _sites;
        private bool _isSynchronizationRunning;
        /// <summary>
        /// Assigned a new manager in each online SynchroGlobal run;
        /// RefreshAfterSynchronizationRunningChanged reads it, so that callback relies on a
        /// synchronization having been started.
        /// </summary>
        private SynchronizationManager _synchronizationManager;
        public MainModel Model { get; private set; }

        public ObservableCollectionExtended<SiteTileViewModel> Sites
        {
            get => _sites;
            set
            {
                _sites = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the tiles of Sites whose IsFavorite is true. UpdateFavoriteSites rebuilds it in
        /// full, and IsFavoriteChanged removes a single tile when it is unfavorited.
        /// </summary>
        public ObservableCollectionExtended<SiteTileViewModel> FavoriteSites { get; private set; }

        /// <summary>
        /// Each empty alert needs loading and synchronization both finished and a list with no
        /// items. The Search variants add an active search, and the Data and Synchro variants split
        /// the no-search case. Example: no search, a regular session and zero sites make
        /// DisplayEmptyAlertSynchro true, so DisplayEmptyFavoriteAlertData is false and only the
        /// synchronization prompt shows.
        /// </summary>
        public bool DisplayEmptyAlert => !IsLoading && !IsSynchronizationRunning && Sites.Count == 0;
        public bool DisplayEmptyFavoriteAlert => !IsLoading && !IsSynchronizationRunning && FavoriteSites.Count == 0;
        public bool DisplayEmptyAlertSearch => DisplayEmptyAlert && SearchViewModel.IsSearching;
        public bool DisplayEmptyFavoriteAlertSearch => DisplayEmptyFavoriteAlert && SearchViewModel.IsSearching;
        public bool DisplayEmptyFavoriteAlertData => DisplayEmptyFavoriteAlert && !SearchViewModel.IsSearching && !DisplayEmptyAlertSynchro;
        public bool DisplayEmptyAlertSynchro => DisplayEmptyAlert && !SearchViewModel.IsSearching && !Session.IsDemoSession;


        public override string NavigationId => "Main";

        public bool IsSynchronizationRunning
        {
            get => _isSynchronizationRunning;
            // While a synchronization runs, forward and backward app navigation are switched off.
            // Every Display* flag reads this value, so each one is re-raised here.
            set
            {
                _isSynchronizationRunning = value;
                AppViewModel.Instance.ToggleForwardNavigation(!value);
                AppViewModel.Instance.ToggleBackwardNavigation(!value);
                OnPropertyChanged(nameof(DisplayEmptyAlert));
                OnPropertyChanged(nameof(DisplayEmptyAlertSearch));
                OnPropertyChanged(nameof(DisplayEmptyFavoriteAlert));
                OnPropertyChanged(nameof(DisplayEmptyFavoriteAlertSearch));
                OnPropertyChanged(nameof(DisplayEmptyFavoriteAlertData));
                OnPropertyChanged(nameof(DisplayEmptyAlertSynchro));
                OnPropertyChanged();
            }
        }

        public string TitleUser => Session.CurrentUser.Username;

        public MutexAsyncCommand LogoutCommand { get; private set; }
        public ICommand OpenSettingsCommand { get; private set; }
        public MutexAsyncCommand SynchroGlobalCommand { get; private set; }
        public MutexAsyncCommand OpenDemoIntroPopupCommand {get; private set; }
        public MutexAsyncCommand OpenDashboardCommand { get; private set; }
        public MutexAsyncCommand ScanCodeCommand { get; set; }
        public Command SwitchToReservesCommand { get; private set; }
        /// <summary>
        /// Each read of this property builds a new Command, which calls ExportDataFolder with
        /// fromUI set to true.
        /// </summary>
        public ICommand ExportDataFolderCommand => new Command(async () => await ExportDataFolder(true));
        public ICommand OpenUserEditionCommand { get; private set; }
        public ICommand DeleteDatabaseCommand { get; private set; }
        public ICommand TestMigrationCommand { get; private set; }

        /// <summary>
        /// Command predicates read Session when queried: global sync only outside demo, the demo
        /// popup only in demo, the dashboard not for subcontractors, and settings and logout only
        /// while no synchronization runs.
        /// </summary>
        public MainViewModel(): base(true)
        {
            Model = MainModel.Instance;
            Sites = new ObservableCollectionExtended<SiteTileViewModel>();
            FavoriteSites = new ObservableCollectionExtended<SiteTileViewModel>();
            // Both collection handlers are attached through WeakEventHandler wrappers, so the
            // collections reference the wrapper's Handler rather than these methods directly.
            Sites.CollectionChanged += new WeakEventHandler<NotifyCollectionChangedEventArgs>(Sites_CollectionChanged).Handler;
            FavoriteSites.CollectionChanged += new WeakEventHandler<NotifyCollectionChangedEventArgs>(FavoriteSites_CollectionChanged).Handler;
            SynchroGlobalCommand = new MutexAsyncCommand(SynchroGlobal, () => !Session.IsDemoSession);
            OpenDemoIntroPopupCommand = new MutexAsyncCommand(async () => await DisplayDemoPopup(), () => Session.IsDemoSession);
            OpenDashboardCommand = new MutexAsyncCommand(async () => await OpenDashboard(), () => !Session.CurrentUser.IsSubcontractor());
            OpenSettingsCommand = new Command(async () => await OpenSettings(), CanOpenSettings);
            LogoutCommand = new MutexAsyncCommand(LogoutAsync, CanLogout);
            SwitchToReservesCommand = new Command(async () => await SwitchToReservesAsync());
            OpenUserEditionCommand = new Command(async () => await OpenUserEditionAsync(), CanOpenUserEdition);
            DeleteDatabaseCommand = new Command(async () => await DeleteDatabaseAsync());
            TestMigrationCommand = new Command(async () => await TestMigrationDates());
            ScanCodeCommand = new MutexAsyncCommand(Skeleton.ApplicationServices.ScanQRCode);
        }

        /// <summary>
        /// Picks the reserve access service by role: subcontractors get the subcontractor service,
        /// everyone else the global one. The Site of every tile currently in Sites is passed on, so
        /// an active search filter also narrows the reserves list.
        /// </summary>
        private async Task SwitchToReservesAsync()
        {
            ReservesListPage vm;
            IReserveAccessService reserveAccessService;

            if (!Session.CurrentUser.IsSubcontractor())
            {
                reserveAccessService = new GlobalReserveAccessService(new ModuleContext());
            }
            else
            {
                reserveAccessService = new SubcontractorReserveAccessService(new ModuleContext());
            }
            vm = new ReservesListPage(new ReservesSiteListViewModel(reserveAccessService, Sites.Select(s => s.Site).ToList(), null));
            await AppViewModel.Instance.NavigateAsync(vm, true, false);
        }

        /// <summary>
        /// Deferred projection: each enumeration builds fresh SiteTileViewModel instances, so
        /// callers enumerate it once.
        /// </summary>
        private static IEnumerable<SiteTileViewModel> ModelToViewModel(IEnumerable<SiteModel> models)
        {
            return models.Select(item => new SiteTileViewModel(item));
        }

        private async Task TestMigrationDates()
        {
            await DatesMigrator.UpdateDates();
        }

        /// <summary>
        /// Clears the list, then re-adds matching tiles in Sites order. The Clear and AddRange
        /// notifications also reach FavoriteSites_CollectionChanged.
        /// </summary>
        private void UpdateFavoriteSites()
        {
            FavoriteSites.Clear();
            FavoriteSites.AddRange(Sites.Where(s => s.IsFavorite));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlert));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlertData));
        }

        /// <summary>
        /// Attaches the favorite-change handler to tiles entering Sites and detaches it from tiles
        /// leaving. A notification with neither NewItems nor OldItems, such as a reset, only
        /// triggers the favorites rebuild.
        /// </summary>
        private void Sites_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                {
                    if (item is SiteTileViewModel model)
                        model.IsFavoriteChanged += new WeakEventHandler<EventArgs>(IsFavoriteChanged).Handler;
                }

            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                {
                    if (item is SiteTileViewModel model)
                        model.IsFavoriteChanged -= IsFavoriteChanged;
                }

            UpdateFavoriteSites();
        }

        private void FavoriteSites_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlert));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlertData));
        }

        /// <summary>
        /// Becoming a favorite triggers a full rebuild, so the new tile lands at its Sites
        /// position. Losing favorite status just removes that tile, which keeps the order of the
        /// rest.
        /// </summary>
        private void IsFavoriteChanged(object sender, EventArgs e)
        {
            if (sender is SiteTileViewModel model)
            {
                if (model.IsFavorite)
                    UpdateFavoriteSites();
                else
                    FavoriteSites.Remove(model);
            }
        }

        /// <summary>
        /// Acts only when the database file exists in the current user's directory. It closes the
        /// database connection first, then deletes the file, then shows a confirmation message.
        /// </summary>
        private async Task DeleteDatabaseAsync()
        {
            if (await IOHelper.CheckFileExists(Path.Combine(PathFactoryBase.GetUserDirectory(Session.CurrentUser.Username), DatabaseManager.DatabaseName)))
            {
                var db = await DatabaseManager.Instance;
                await db.CloseDatabaseAsync();
                await IOHelper.DeleteFile(Path.Combine(PathFactoryBase.GetUserDirectory(Session.CurrentUser.Username), DatabaseManager.DatabaseName));
                await Skeleton.ApplicationServices.Messager.MessageAsync(string.Empty, "Database supprimée", Wording.Skeleton.ok);
            }
        }

        /// <summary>
        /// Sites are loaded first so the fetch cycle at the end has their IDs. In a demo session
        /// the demo popup shows only if its form was not sent, and the version, migration and fetch
        /// steps are skipped. Resource navigation runs last in both kinds of session.
        /// </summary>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            Sites.AddRange(await GetSites());
            await SegmentAnalyticsService.IdentifyUser();
            if (Session.IsDemoSession)
            {
                if (!DemoHelper.DemoViewModel.DemoFormViewModel.IsSent)
                    await DemoHelper.DisplayDemoPopup();
            }
            else
            {
                var isMajor = false;

                // isMajor is set for the Major, Minor or FirstLaunchEver flags; any other result
                // leaves release notes unshown on this load.
                var upOption = UpdateInfosHelper.CheckNewVersion();

                if (upOption.HasFlag(UpdateOptions.Major)
                    || upOption.HasFlag(UpdateOptions.Minor)
                    || upOption.HasFlag(UpdateOptions.FirstLaunchEver))
                {
                    isMajor = true;
                }


                // Migration states when the projects folder exists: no stored info, or none of
                // failed, succeeded or finished, opens the migration popup. A failed, unfinished
                // migration first zips and sends the local files, or only sends them if the zip
                // exists but is unsent. Example: failed, zip created, not sent, isMajor true →
                // release notes, then SendLocalFiles. Any other state does nothing, and no release
                // notes appear.
                if (await IOHelper.CheckFolderExists(PathFactoryBase.ProjectsPath))
                {
                    var migrationInfo = await LazySerialization.GetAsync<MigrationInfo>(MigrationInfo.MigrationInfoId);
                    if (migrationInfo == null || (!migrationInfo.HasMigrationFailed
                                                  && !migrationInfo.HasMigrationSucceeded
                                                  && !migrationInfo.IsMigrationFinished))
                    {
                        await OpenMigrationPopup();
                    }
                    else if (!migrationInfo.IsMigrationFinished && migrationInfo.HasMigrationFailed)
                    {
                        if (!migrationInfo.IsZipCreated)
                        {
                            if (isMajor)
                                await Skeleton.ApplicationServices.DisplayReleaseNotes(ReleaseNotesViewModel.LatestInteractiveReleaseNotes);

                            MigrationBackupHelper.ZipAndSendLocalFiles();
                        }
                        else if (!migrationInfo.IsZipSent)
                        {
                            if (isMajor)
                                await Skeleton.ApplicationServices.DisplayReleaseNotes(ReleaseNotesViewModel.LatestInteractiveReleaseNotes);

                            MigrationBackupHelper.SendLocalFiles();
                        }
                    }
                }
                else if (isMajor)
                {
                    await Skeleton.ApplicationServices.DisplayReleaseNotes(ReleaseNotesViewModel.LatestInteractiveReleaseNotes);
                }

                // The message stays visible while the migrator rules run and is cleared before the
                // fetch cycle starts.
                LoadingMessage = Wording.Skeleton.dataUpdate;
                await Migrator.ApplyMigratorRulesAsync(this);
                // A failure to delete the temp directory is caught so loading still reaches the
                // fetch cycle.
                try
                {
                    await IOHelper.DeleteFolder(PathFactoryBase.TempDirectory);
                }
                catch (Exception e)
                {
                }

                LoadingMessage = null;
                LaunchFetchSitesSequencesCycle();
            }

            if (initData is ResourceNavigationParameter p)
            {
                await AppViewModel.Instance.LaunchNavigation(p.ResourceNavigator);
            }
        }

        /// <summary>
        /// A single-site sync result shows its error popup, then does a full reload and returns,
        /// skipping the photo pass. A single ID refreshes one tile's synchronization state, and an
        /// ID list refreshes each matching tile in turn.
        /// </summary>
        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default)
        {
            if (returnedData is SingleSiteSynchroParameter p)
            {
                await Services.DisplayPopupService.Instance.ShowPopupAsync(new SingleSiteSynchroErrorPopup(p));
                await GlobalReload();
                return;
            }
            else if (returnedData is SiteIdNavigationParameter siteIdParameter)
            {
                var modelToUpdate = Sites.FirstOrDefault(s => s.Site.Id == siteIdParameter.SiteId);
                if (modelToUpdate != null)
                    await modelToUpdate.ComputeSiteSynchronizationStateAsync();
            }
            else if (returnedData is SitesIdNavigationParameter sitesIdParameter)
            {
                // Materialized with ToList before the awaited loop, so Sites is not enumerated
                // lazily across awaits.
                var modelsToUpdate = Sites.Where(s => sitesIdParameter.ListSitesId.Contains(s.Site.Id)).ToList();
                foreach (var model in modelsToUpdate)
                {
                    await model.ComputeSiteSynchronizationStateAsync();
                }
            }

            // The scan for tiles without a photo runs on a background task that honours ct; a
            // cancellation throws out of this method. RefreshPhoto is called only after the task
            // completes.
            var tilestoRefreshPhoto = new HashSet<SiteTileViewModel>();
            await Task.Run(() =>
            {
                foreach (var site in Sites)
                {
                    ct.ThrowIfCancellationRequested();
                    if (!site.IsPhotoAvailable)
                        tilestoRefreshPhoto.Add(site);
                }
            },ct);

            foreach (var model in tilestoRefreshPhoto)
                model.RefreshPhoto();
        }

        /// <summary>
        /// Re-raises every empty-alert flag so the view evaluates them against the state reached
        /// after loading.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();

            OnPropertyChanged(nameof(DisplayEmptyAlert));
            OnPropertyChanged(nameof(DisplayEmptyAlertSearch));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlert));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlertSearch));
            OnPropertyChanged(nameof(DisplayEmptyFavoriteAlertData));
            OnPropertyChanged(nameof(DisplayEmptyAlertSynchro));
        }

        /// <summary>
        /// An ID matching no listed tile is ignored.
        /// </summary>
        public async Task UpdateSiteStatusAsync(string siteId)
        {
            var siteToUpdate = Sites.FirstOrDefault(s => s.Site.Id == siteId);

            if (siteToUpdate != null)
                await siteToUpdate.ComputeSiteSynchronizationStateAsync();
        }

        private bool CanLogout()
        {
            return !IsSynchronizationRunning;
        }

        private bool CanOpenUserEdition()
        {
            // The null-conditional on Session keeps this false, not throwing, when no session
            // exists.
            return Skeleton.ApplicationServices.Session?.CurrentUser != null && !Session.IsDemoSession;
        }

        private async Task DisplayDemoPopup()
        {
            // Requests made while the page is loading are dropped.
            if(!IsLoading)
                await DemoHelper.DisplayDemoPopup();
        }

        private async Task OpenMigrationPopup()
        {
            var migrationVM = new MigrationViewModel(this);

            await DisplayPopupService.Instance.PushPopupAsync(new MigrationPopup(migrationVM));
        }

        /// <summary>
        /// Each search reloads the full site list from the model rather than filtering the current
        /// Sites. It stamps the search word on every tile, then keeps those whose description text
        /// matches. IsLoading stays true throughout, so the empty alerts stay hidden while results
        /// are pending.
        /// </summary>
        public async override Task ApplySearch(string searchingWord)
        {
            IsLoading = true;
            Sites.Clear();
            var newList = await GetSites();
            foreach (var site in newList)
            {
                site.SearchingWord = searchingWord;
            }
            newList = SearchService.FilterList(searchingWord, newList, item => Nth(item));
            Sites.AddRange(newList);
            IsLoading = false;
        }

        /// <summary>
        /// Supplies the text the search filter matches against: the tile's global description.
        /// </summary>
        internal static string Nth(SiteTileViewModel site)
        {
            return site.GetGlobalDescription();
        }

        public bool CanSynchronize() => true;

        /// <summary>
        /// The synchronization manager changed its running state: this page's flag follows it.
        /// </summary>
        public void RefreshAfterSynchronizationRunningChanged() => IsSynchronizationRunning = _synchronizationManager.IsSynchronizationRunning;

        /// <summary>
        /// Same reload as GlobalReload, exposed under the Async name.
        /// </summary>
        public Task GlobalReloadAsync() => GlobalReload();

        /// <summary>
        /// Flushes the serialization cache, then rebuilds Sites and relaunches the fetch cycle with
        /// waiting first. The launch is not awaited, so IsLoading turns false before fetching
        /// completes.
        /// </summary>
        public async Task GlobalReload()
        {
            IsLoading = true;
            SerializationCache.Instance.Flush();
            Sites.Clear();
            Sites.AddRange(await GetSites());
            LaunchFetchSitesSequencesCycle(true);
            IsLoading = false;
        }

        /// <summary>
        /// Cancels the running fetch cycle before any synchronization. Online, it creates a new
        /// SynchronizationManager bound to this page, shows the pre-synchronization popup, then
        /// loads its view model; offline, it shows a retry message.
        /// </summary>
        private async Task SynchroGlobal()
        {
            IsSynchronizationRunning = false;
            await FetchSitesSequencesService.Instance.CancelCurrentFetchCycleAsync();
            if (Skeleton.ApplicationServices.ConnectionHelper.HasInternetConnection)
            {
                var preSynchroVM = new PreSynchroViewModel(_synchronizationManager = new SynchronizationManager(this));
                await DisplayPopupService.Instance.ShowPopupAsync(new PreSynchroPopup(preSynchroVM));
                await preSynchroVM.LoadVMAsync();
            }
            else
            {
                await Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Wording.Skeleton.noInternetConnectionRetry, Wording.Skeleton.ok);
            }
        }

        /// <summary>
        /// Runs on a background task. Tiles are taken in Title order, and each computes its
        /// synchronization state and favorite state before it is added, one at a time, so the
        /// returned list is fully initialized and sorted.
        /// </summary>
        private async Task<List<SiteTileViewModel>> GetSites()
        {
            List<SiteTileViewModel> tiles = new List<SiteTileViewModel>();
            await Task.Run(async () =>
            {
                var sites = (await Model.GetProjectListAvailableAsync()).ToList();
                
                foreach (var tile in ModelToViewModel(sites).OrderBy(x => x.Title))
                {
                    await tile.ComputeSiteSynchronizationStateAsync();
                    await tile.LoadFavoriteStateAsync();
                    tiles.Add(tile);
                }
            });

            return tiles;

        }

        /// <summary>
        /// Fetches the site models again and passes them to the dashboard, so the dashboard ignores
        /// the current search filter.
        /// </summary>
        private async Task OpenDashboard()
        {
            var sites = await  Model.GetProjectListAvailableAsync();
            await AppViewModel.Instance.NavigateAsync(new Dashboard.DashboardPage(new Dashboard.DashboardViewModel(sites, new ModuleContext())));
        }

        /// <summary>
        /// Sends the IDs of the tiles currently listed, which is the filtered set after a search.
        /// The launch is not awaited, and demo sessions never start a cycle.
        /// </summary>
        public void LaunchFetchSitesSequencesCycle(bool waintingFirst = false)
        {
            if (!Session.IsDemoSession)
            {
                FetchSitesSequencesService.Instance.LaunchNewFetchSitesSequencesCycleAsync(Sites.Select(s => s.Site.Id).ToList(), this, waintingFirst);
            }
        }

        public bool CanOpenSettings()
        {
            return !IsSynchronizationRunning;
        }

        /// <summary>
        /// Checks CanOpenSettings again because this method is public and can be called without
        /// going through the command.
        /// </summary>
        public async Task OpenSettings()
        {
            if (CanOpenSettings())
            {
                await AppViewModel.Instance.NavigateAsync(new SettingsPage(AppViewModel.Instance.GetSettingsViewModel(this)));
            }
        }

        public async Task RefreshAfterPurge()
        {
            await GlobalReload();
        }

        public IReflectionHelper GetReflectionHelper()
        {
            return AppViewModel.Instance.GetReflectionHelper();
        }

        public string GetOrientedBackground(double width, double height)
        {
            return AppViewModel.Instance.GetOrientedBackground(width, height);
        }

        public async Task ExportDataFolder(bool fromUI = false)
        {

        }

        /// <summary>
        /// Returns false when a synchronization is running or the user declines the confirmation,
        /// and true only after logging out.
        /// </summary>
        public async Task<bool> LogoutAsync()
        {
            if (CanLogout())
            {
                if (await AppViewModel.Instance.ConfirmLogoutAsync())
                {
                    await AppViewModel.Instance.Logout();
                    return true;
                }
            }

            return false;
        }

        public async Task OpenUserEditionAsync()
        {
            await AppViewModel.Instance.NavigateAsync(new SkeletonImpl.Users.Edition.UserEditionPage(new SkeletonImpl.Users.Edition.UserEditionViewModel(Skeleton.ApplicationServices.Session.CurrentUser)));
        }

        /// <summary>
        /// Back navigation from the main page becomes a logout request with confirmation; the
        /// returned flag reports whether the logout happened.
        /// </summary>
        public override async Task<bool> NavigateBackAsync()
        {
            return await LogoutAsync();
        }
    }
}
