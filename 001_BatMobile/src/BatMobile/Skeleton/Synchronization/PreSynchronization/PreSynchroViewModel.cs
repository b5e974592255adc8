/*
 * Drives a screen where the user picks which sites to synchronize from a tree of site groups and
 * sites, filters that tree by search text, and then starts a bulk synchronization of the checked
 * sites. LoadVMAsync is the entry point. It refreshes server state and site metadata, builds the
 * full tree into _savedTreeTiles, pre-checks sites synchronized last time or passed in by the
 * caller, and shows that tree through PreSynchroPartsTree. Searching never edits the full tree: it
 * rebuilds a filtered copy and swaps it into PreSynchroPartsTree. Group check propagation looks
 * its nodes up in _savedTreeTiles, so it also reaches sites hidden by the filter. SynchronizeSites
 * persists the checked site ids so the next load can pre-check them.
 */
using MoreLinq;
using Nito.AsyncEx;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Services;
using BatMobile.SDK.Controls.Tile;
using BatMobile.SDK.Search;
using BatMobile.Site;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Progression;
using BatMobile.Skeleton.Synchronization.Referentiel;
using BatMobile.Skeleton.Synchronization.Report;
using BatMobile.Skeleton.Synchronization.Sites;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using BatMobile.Structure.Models;
using BatMobile.Synchronization.Services.Users;
using BatMobile.Utils;
using BatMobile.SkeletonImpl.Synchronization;
using BatMobile.Structure;
using BatMobile.Synchronization.SynchronizationHistory;
using BatMobile.CouchDB.Exceptions;
using Xamarin.Forms;
using SolbeRia.PCL.SDK.Authentication;


namespace BatMobile.Skeleton.Synchronization.PreSynchronization
{
    public class PreSynchroViewModel : ObservableObject
    {
        /// <summary>
        /// Serializes ApplySearchToTreeAsync, so a debounced search, the search command and closing
        /// the search cannot clear and refill PreSynchroPartsTree at the same time.
        /// </summary>
        private readonly AsyncLock _searchMutex = new AsyncLock();
        private bool _isUpdatingSearch = false;

        private bool _isLoading;
        private string _searchValue;
        /// <summary>
        /// Token of the pending debounce delay in ApplySearchAsync. Each new value cancels and
        /// replaces it, so only the last value entered within 1.5 s triggers a search.
        /// </summary>
        private CancellationTokenSource _searchTCS;
        private bool _isSearchEntryVisible;

        private SynchronizationManager _synchroManager;
        private SitesStructureManager _sitesStructureManager;
        /// <summary>
        /// Site ids the caller wants pre-checked on load, in addition to the ones saved by the last
        /// synchronization; null means none.
        /// </summary>
        private IEnumerable<string> _contextualSelectedSites;

        /// <summary>
        /// Full, unfiltered tree built by BuildTreeRecursivelyAsync. Select-all, the available
        /// sites and the list of sites to synchronize are read from it rather than from the
        /// displayed tree.
        /// </summary>
        private Tree<TileViewModel> _savedTreeTiles;
        private IEnumerable<PreSynchroSiteViewModel> _availableSites;
        /// <summary>
        /// Persisted ids of the sites checked at the last synchronization. It is loaded in
        /// LoadPreSynchroDataAsync, so it is null until then, and SynchronizeSites relies on that
        /// load having run.
        /// </summary>
        private SerializedSynchroSites _serializedSynchroSites;

        public bool IsUserSubcontractor => ApplicationServices.Session.CurrentUser.IsSubcontractor();
        /// <summary>
        /// Only sites with synchronization enabled count. The separate Any check is needed because
        /// All is true on an empty list, so with no enabled site the box stays unchecked. With
        /// enabled sites A checked and B unchecked it is false; with both checked it is true.
        /// </summary>
        public bool IsSelectAllChecked
        {
            get
            {
                var selectableSites = _availableSites.Where(site => site.IsSynchronizationEnabled).ToList();
                var isAnySiteChecked = selectableSites.Any();
                var areAllSitesChecked = selectableSites.All(site => site.IsChecked);
                return isAnySiteChecked && areAllSitesChecked;
            }
        }
        public int SelectedSitesCount => _availableSites.Where(site => site.IsChecked).Count();
        /// <summary>
        /// With 0 or 1 checked sites the singular word is used, from 2 upward the plural; e.g. 3
        /// checked sites give the synchronize wording, then 3, then the plural site word.
        /// </summary>
        public string SelectedSitesString => $"{Wording.Skeleton.synchronize} {SelectedSitesCount} {(SelectedSitesCount > 1 ? Wording.Business.sitesDowncase : Wording.Business.siteDowncase)}";

        public Tree<TileViewModel> PreSynchroPartsTree { get; set; }

        /// <summary>
        /// Reports empty only once loading has finished, so the view does not show the empty state
        /// while the tree is still being built.
        /// </summary>
        public bool IsTreeEmpty => !PreSynchroPartsTree.Any() && !IsLoading;

        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                // The new value is normalized (diacritics removed, lower case, trimmed) before it
                // is compared with the stored one.
                var valueToSet = value?.RemoveDiacritics().ToLower().Trim();

                // A change between two blank values (null, empty or whitespace) is ignored, so
                // opening the search with an empty entry does not start a search.
                if (valueToSet != _searchValue && (!string.IsNullOrWhiteSpace(valueToSet) || !string.IsNullOrWhiteSpace(_searchValue)))
                {
                    _searchValue = value?.RemoveDiacritics().ToLower().Trim();
                    OnPropertyChanged(nameof(SearchValue));
                    OnPropertyChanged(nameof(IsSearchActive));
                    // Started without awaiting; it debounces the input and reports progress
                    // through IsUpdatingSearch.
                    ApplySearchAsync();
                }
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                // IsTreeEmpty depends on IsLoading, so it is re-raised here.
                OnPropertyChanged(nameof(IsTreeEmpty));
            }
        }

        public bool IsUpdatingSearch
        {
            get => _isUpdatingSearch;
            set
            {
                _isUpdatingSearch = value;
                OnPropertyChanged(nameof(IsUpdatingSearch));
            }
        }
        public bool IsSearchEntryVisible
        {
            get { return _isSearchEntryVisible; }
            set
            {
                _isSearchEntryVisible = value;
                OnPropertyChanged(nameof(IsSearchEntryVisible));
                OnPropertyChanged(nameof(SearchStateIcon));

                // The search command may only run while the entry is visible, so its CanExecute is
                // re-evaluated whenever visibility changes.
                SearchCommand?.ChangeCanExecute();
            }
        }

        public bool IsSearchActive => !string.IsNullOrEmpty(SearchValue);

        /// <summary>
        /// One icon glyph while the search entry is shown and another while it is hidden.
        /// </summary>
        public string SearchStateIcon => IsSearchEntryVisible ? "\uF00D" : "\uF002";


        public SynchronizationParametersViewModel SynchroParametersVM { get; set; }

        public Command SwitchAllCommand { get; private set; }
        public Command<INode<TileViewModel>> SwitchItemCheckedCommand { get; set; }

        public MutexAsyncCommand SynchronizeSitesCommand { get; private set; }
        public Command OpenCloseSearchCommand { get; private set; }
        public MutexAsyncCommand SearchCommand { get; private set; }
        public MutexAsyncCommand CloseCommand { get; private set; }


        #region Constructor

        /// <summary>
        /// Only wires commands and empty trees; no data is loaded until LoadVMAsync is called.
        /// </summary>
        public PreSynchroViewModel(SynchronizationManager synchroManager, IEnumerable<string> contextualSelectedSites = null)
        {
            this._synchroManager = synchroManager;
            this._contextualSelectedSites = contextualSelectedSites;
            this._sitesStructureManager = new SitesStructureManager();

            this._availableSites = new List<PreSynchroSiteViewModel>();

            this._savedTreeTiles = new Tree<TileViewModel>();

            this.PreSynchroPartsTree = new Tree<TileViewModel>();

            this.SynchroParametersVM = new SynchronizationParametersViewModel();
            this.SwitchAllCommand = new Command(SwitchAllItemsChecked);
            // The item command can run only for nodes whose data is a PreSynchroItemViewModelBase
            // with synchronization enabled; a null node disables it.
            this.SwitchItemCheckedCommand = new Command<INode<TileViewModel>>(SwitchItemChecked, item => (item?.Data as PreSynchroItemViewModelBase)?.IsSynchronizationEnabled == true);

            this.SynchronizeSitesCommand = new MutexAsyncCommand(SynchronizeSites);

            this.OpenCloseSearchCommand = new Command(OpenCloseSearch);
            this.SearchCommand = new MutexAsyncCommand(ApplySearchToTreeAsync, () => IsSearchEntryVisible);
            this.CloseCommand = new MutexAsyncCommand(Close);
        }

        #endregion Constructor

        #region Synchronisation des sites

        /// <summary>
        /// Inverts the current select-all state: if every enabled item is checked, all get
        /// unchecked, otherwise all get checked. It walks _savedTreeTiles, so items hidden by the
        /// current search change as well, while disabled items keep their state.
        /// </summary>
        private void SwitchAllItemsChecked()
        {
            var expectedResult = !IsSelectAllChecked;
            _savedTreeTiles.GetChildren().OfType<INode<TileViewModel>>().ForEach(node =>
            {
                if (node.Data is PreSynchroItemViewModelBase data && data.IsSynchronizationEnabled)
                {
                    data.IsChecked = expectedResult;
                }
            });
            UpdateSelectedSitesValues();
        }

        /// <summary>
        /// Debounces search input: the previous pending delay is cancelled, and the search runs
        /// only if no new value arrives within 1500 ms. A cancelled delay throws
        /// TaskCanceledException, which is swallowed. IsUpdatingSearch then stays true because the
        /// newer call has already set it and will clear it.
        /// </summary>
        private async Task ApplySearchAsync()
        {
            IsUpdatingSearch = true;
            if (_searchTCS?.IsCancellationRequested == false)
            {
                _searchTCS.Cancel();
            }

            _searchTCS = new CancellationTokenSource();
            try
            {
                await Task.Delay(1500, _searchTCS.Token);
                await ApplySearchToTreeAsync();
                IsUpdatingSearch = false;
            }
            catch (TaskCanceledException exception)
            {
            }
        }

        private void SwitchItemChecked(INode<TileViewModel> item) => SetOrSwitchItemChecked(item);

        /// <summary>
        /// Sets the item to isChecked, or toggles it when isChecked is null, then keeps group check
        /// boxes consistent downward and upward. IsLoading is raised around the work.
        /// </summary>
        private void SetOrSwitchItemChecked(INode<TileViewModel> item, bool? isChecked = null, bool openCheckedGroup = false)
        {
            IsLoading = true;

            var tileData = item.Data;

            if (tileData is PreSynchroItemViewModelBase itemVM)
            {
                itemVM.IsChecked = isChecked ?? !itemVM.IsChecked;

                if (item.Data is PreSynchroSiteGroupViewModel groupSite && item is ITree<TileViewModel> itemTree)
                {
                    // While a search is active the node comes from the filtered copy, whose group
                    // holds only matching children. The matching group in _savedTreeTiles is
                    // looked up by SiteGroup.Id, so the new state reaches all of its sites.
                    if (!string.IsNullOrWhiteSpace(SearchValue))
                    {
                        var treeDataId = (itemTree.Data as PreSynchroSiteGroupViewModel)?.SiteGroup.Id;
                        itemTree = _savedTreeTiles.GetChildren().OfType<ITree<TileViewModel>>().FirstOrDefault(node => node.Data is PreSynchroSiteGroupViewModel siteGroupVM && siteGroupVM.SiteGroup.Id == treeDataId);
                    }
                    itemTree.GetChildren().OfType<INode<TileViewModel>>().Select(node => node.Data).OfType<PreSynchroItemViewModelBase>().ForEach(i => i.IsChecked = itemVM.IsChecked);
                }

                // Walks up through ancestors while they are site groups and stops at the first
                // that is not. Each group is checked only if the changed item is checked and every
                // child is checked or has synchronization disabled, so unchecking any item
                // unchecks all its ancestors. Example: in a group with enabled site A and disabled
                // site B, checking A checks the group and unchecking A unchecks it.
                var parent = ((INode)item).Parent;

                while (parent != null)
                {
                    if (parent is ITree<TileViewModel> parentTree && parentTree.Data is PreSynchroSiteGroupViewModel parentSiteGroupVM)
                    {
                        // Same lookup as for the group above. The walk then continues from the
                        // saved group's parent, so it climbs the full tree rather than the
                        // filtered copy.
                        if (!string.IsNullOrWhiteSpace(SearchValue))
                        {
                            var treeDataId = parentSiteGroupVM.SiteGroup.Id;
                            parentTree = _savedTreeTiles.GetChildren().OfType<ITree<TileViewModel>>().FirstOrDefault(node => node.Data is PreSynchroSiteGroupViewModel siteGroupVM && siteGroupVM.SiteGroup.Id == treeDataId);
        }

                        parentSiteGroupVM.IsChecked = itemVM.IsChecked && parentTree.GetChildren()
                            .OfType<INode<TileViewModel>>().All(tile => tile.Data is PreSynchroItemViewModelBase itemTile && (itemTile.IsChecked || !itemTile.IsSynchronizationEnabled));
                        parent = ((INode)parentTree).Parent;

                        // Used on load so that groups containing pre-checked sites are shown
                        // expanded.
                        if (openCheckedGroup && itemVM.IsChecked)
                        {
                            ((ITree)parentTree).IsOpen = true;
        }
                    }
                    else
                    {
                        break;
    }
}

                UpdateSelectedSitesValues();
            }

            IsLoading = false;
        }

        /// <summary>
        /// These properties are computed and raise no change notification themselves, so code that
        /// changes check state calls this afterwards.
        /// </summary>
        private void UpdateSelectedSitesValues()
            {
            OnPropertyChanged(nameof(SelectedSitesString));
            OnPropertyChanged(nameof(SelectedSitesCount));
            OnPropertyChanged(nameof(IsSelectAllChecked));
        }

        /// <summary>
        /// Opening clears the search through the setter, which does nothing if the search was
        /// already blank. Closing bypasses the setter so no debounced search starts, cancels any
        /// pending one, and rebuilds the full tree immediately.
        /// </summary>
        private async void OpenCloseSearch()
            {
            IsSearchEntryVisible = !IsSearchEntryVisible;

            if (IsSearchEntryVisible)
            {
                SearchValue = string.Empty;
            }
            else
            {
                IsLoading = true;
                _searchValue = string.Empty;
                _searchTCS?.Cancel();
                IsUpdatingSearch = false;
                OnPropertyChanged(nameof(SearchValue));
                await ApplySearchToTreeAsync();
                IsLoading = false;
            }
        }

        /// <summary>
        /// Builds a filtered copy of sourceTree with every group open. A leaf is kept when
        /// ConfirmSearch accepts its title. A group is kept when its own title is accepted or any
        /// descendant is kept, and then contains only the kept descendants; e.g. a group whose
        /// title matches but none of whose sites do appears with no children. New node objects are
        /// created, so the copy can be cleared and replaced without touching _savedTreeTiles.
        /// </summary>
        private Tree<TileViewModel> BuildTreeWithSearchRecursively(Tree<TileViewModel> sourceTree)
        {
            var newTree = new Tree<TileViewModel>(sourceTree.Data) { IsOpen = true };

            foreach (var node in sourceTree.OfType<INode<TileViewModel>>().ToList())
            {
                var (shouldBeAdded, shouldBeAddedNode) = (SearchService.ConfirmSearch(node.Data.Title, SearchValue), default(INode<TileViewModel>));

                if (node is Tree<TileViewModel> nodeTree)
                {
                    var resultTree = BuildTreeWithSearchRecursively(nodeTree);
                    (shouldBeAdded, shouldBeAddedNode) = (shouldBeAdded || resultTree.Any(), resultTree);
                }
                else
                {
                    shouldBeAddedNode = new Leaf<TileViewModel>(node.Data);
                }

                if (shouldBeAdded)
                {
                    newTree.Add(shouldBeAddedNode);
                }
            }

            return newTree;
        }

        /// <summary>
        /// Closes all popups, then reloads globally through the synchronization manager without
        /// synchronizing anything.
        /// </summary>
        private async Task Close()
        {
            await DisplayPopupService.Instance.CloseAllPopupAsync();
            await _synchroManager.GlobalReloadAsync();
        }

        #endregion Synchronisation des sites

        #region PreSynchronisation

        /// <summary>
        /// Replaces _savedTreeTiles with a freshly built tree. Subcontractors get a flat list of
        /// site leaves from SitesAccessor. Other users get the group hierarchy from the root site
        /// group, with groups created in Synchronized state and sites in their stored state.
        /// </summary>
        protected async Task BuildTreeRecursivelyAsync(CancellationToken ct = default)
        {
            this._savedTreeTiles = new Tree<TileViewModel>();

            var sitesTreeHelper = new BatMobile.Sites.SitesTreeHelper(this._sitesStructureManager);
            var sitesStateHelper = await SerializedSiteStates.GetInstanceAsync();

            if (ApplicationServices.Session.CurrentUser.IsSubcontractor())
            {
                var sites = await SitesAccessor.GetSitesAsync();
                this._savedTreeTiles.AddRange(sites.Select(site => new Leaf<TileViewModel>(new PreSynchroSiteViewModel(site, sitesStateHelper.GetState(site.Id)))));
            }
            else
            {
                await sitesTreeHelper.BuildTreeNavigationRecursivelyAsync<PreSynchroSiteGroupViewModel, PreSynchroSiteViewModel>(
                    SitesStructureManager.GetRootSiteGroup(),
                    this._savedTreeTiles,
                    async (siteGroup) => new PreSynchroSiteGroupViewModel(siteGroup, SynchronizationState.Synchronized),
                    async (site) => new PreSynchroSiteViewModel(site, sitesStateHelper.GetState(site.Id)),
                    ct);
            }

            // Rebuilt from the site nodes of the new saved tree. ct reaches only the tree helper,
            // not this step or the site initialization below.
            this._availableSites = new List<PreSynchroSiteViewModel>(
                this._savedTreeTiles
                    .GetChildren()
                    .OfType<INode<TileViewModel>>()
                    .Where(n => n.Data is PreSynchroSiteViewModel)
                    .Select(node => node.Data as PreSynchroSiteViewModel));

            // Each site view model is initialized on the thread pool before the method returns.
            await Task.Run(async () => await this._availableSites.ForEachAsync(async asite => await asite.InitializeAsync()));
        }



        /// <summary>
        /// Fetches the current user, stores it for import and sets it on the session before
        /// synchronizing site metadata and then site structures.
        /// </summary>
        protected async Task SynchronizeDataForLoadingAsync()
        {
            var currentUser = await new CurrentUserService().GetCurrentUserAsync().NoSync();
            await CurrentUserServices.SaveCurrentUserForImportAsync(currentUser).NoSync();
            await ApplicationServices.Session.SetUserAsync(currentUser).NoSync();

            // On insert les sites à jour
            await new SitesSynchronizer().SynchroSitesMetaAsync().NoSync();

            // Puis les structures et stockages des sites (synchronisations déléguées à PreSynchro)
            await new ReferentielSynchronizer().SynchronizeSiteStructureDependenciesAsync().NoSync();
        }

        /// <summary>
        /// Replaces the displayed nodes with the given ones, enabled items first. OrderBy is
        /// stable, so items keep their relative order within each part; e.g. enabled A, disabled B
        /// and enabled C display as A, C, B.
        /// </summary>
        protected void UpdatePreSynchroTree(IEnumerable<INode<TileViewModel>> nodes)
        {
            this.PreSynchroPartsTree.Clear();
            this.PreSynchroPartsTree.AddRange(nodes.OrderBy(n => !(n.Data as PreSynchroItemViewModelBase).IsSynchronizationEnabled));
            OnPropertyChanged(nameof(IsTreeEmpty));
        }

        /// <summary>
        /// Displays the nodes of the saved tree itself rather than a filtered copy.
        /// </summary>
        protected void FillPreSynchroTreeWithFullData() => UpdatePreSynchroTree(_savedTreeTiles.Where(tile => tile is INode<TileViewModel>).Cast<INode<TileViewModel>>());

        /// <summary>
        /// Runs the load in a fixed order: server state, then the persisted selection, then fresh
        /// user and site data, then the structure manager, and only then the tree and its
        /// pre-checked sites.
        /// </summary>
        protected async Task LoadPreSynchroDataAsync()
        {
            await ServerStateServices.Instance.UpdateServerStateAsync(OAuth2Service.Instance.Tokens.AccessToken, ApplicationServices.Session.Space.SourceId);

            this._serializedSynchroSites = await LazySerialization.GetOrCreateAsync<SerializedSynchroSites>(SerializedSynchroSites.ID);

            // On s'assure d'avoir des données de synchronisation à jour
            await SynchronizeDataForLoadingAsync();

            var sitesStateHelper = await SerializedSiteStates.GetInstanceAsync();

            // On charge les données non nécessaires à l'arrivée de la vue
            await this._sitesStructureManager.InitializeAsync(false);

            await BuildTreeRecursivelyAsync();
            // A site is pre-checked if it was synchronized last time or was passed in by the
            // caller. Going through SetOrSwitchItemChecked also updates and opens its parent
            // groups.
            this._savedTreeTiles.GetChildren().OfType<INode<TileViewModel>>().Where(node => node.Data is PreSynchroSiteViewModel).ForEach(node =>
            {
                var site = node.Data as PreSynchroSiteViewModel;
                if (this._serializedSynchroSites.SynchronizedSites.Contains(site.Site.Id) ||
                    (this._contextualSelectedSites != null && this._contextualSelectedSites.Contains(site.Site.Id)))
                    {
                       SetOrSwitchItemChecked(node, true, openCheckedGroup: true);
                    }
                });

            FillPreSynchroTreeWithFullData();
            UpdateSelectedSitesValues();
        }

        public async Task ApplySearchToTreeAsync()
        {
            using (await this._searchMutex.LockAsync())
            {
                // Writes the current search word into the data of every saved node before the
                // displayed tree is rebuilt.
                this._savedTreeTiles.GetChildren().OfType<INode<TileViewModel>>().ForEach(node => node.Data.SearchingWord = SearchValue);
                // A blank search shows the full tree; anything else shows a filtered copy built
                // from the saved tree.
                if (string.IsNullOrWhiteSpace(SearchValue))
                {
                    FillPreSynchroTreeWithFullData();
                }
                else
                {
                    var newTree = this.BuildTreeWithSearchRecursively(_savedTreeTiles);
                    this.UpdatePreSynchroTree(newTree.Where(tile => tile is INode<TileViewModel>).Cast<INode<TileViewModel>>());
                }
            }

        }

        /// <summary>
        /// Asks for confirmation, then flags the manager as running. If the token refresh fails, no
        /// synchronization happens, but the flag is still cleared and a global reload still runs.
        /// </summary>
        public async Task SynchronizeSites()
        {
            if (!await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.wantToSynchroTitle,
                Wording.Skeleton.wantToSynchroText,
                Wording.Skeleton.yes,
                 Wording.Skeleton.no))
            {
                return;
            }

            _synchroManager.IsSynchronizationRunning = true;

            var refreshStatus = await AuthenticationTokenRefresher.ExplicitRefreshAsync();
            if (refreshStatus == HandleWebServiceStatus.Success)
            {
                await DisplayPopupService.Instance.CloseAllPopupAsync();

                // Only checked sites from the saved tree are synchronized, so checked sites hidden
                // by the current search are included.
                var synchronizedSites = new List<PreSynchroSiteViewModel>(_savedTreeTiles.GetChildren().OfType<INode<TileViewModel>>().Where(node => node.Data is PreSynchroSiteViewModel site && site.IsChecked).Select(node => node.Data as PreSynchroSiteViewModel));

                // The ids are saved before synchronizing, so the next load pre-checks the same
                // sites whatever the outcome.
                _serializedSynchroSites.SynchronizedSites = synchronizedSites.Select(preSyncSite => preSyncSite.Site.Id).ToList();
                await _serializedSynchroSites.Save();

                var sitesProgressionVM = new SynchroProgressionViewModel(synchronizedSites.Select(s => s.Site).ToList());
                await sitesProgressionVM.ComputeAllItems();
                await DisplayPopupService.Instance.PushPopupAsync(new SynchroProgressionPopup(sitesProgressionVM));

                var success = false;

                try
                {
                    // Progress is reported through sitesProgressionVM, which the popup pushed just
                    // before displays.
                    success = await new SynchronizationServices(SynchronizationOptions.ReadWrite).TrySynchronizeBulkAsync(
                        sitesProgressionVM,
                        SynchroParametersVM.Parameters);
                }
                catch (SpaceAccessForbiddenException)
                {
                    // A forbidden space clears the running flag and returns without analytics or a
                    // global reload.
                    this._synchroManager.IsSynchronizationRunning = false;
                    return;
                }

                // Tracks the outcome; success stays false if the bulk call returned false.
                SegmentAnalyticsService.TrackSynchro(false, success);
            }

            this._synchroManager.IsSynchronizationRunning = false;

            await _synchroManager.GlobalReloadAsync();
        }

        #endregion PreSynchronisation

        #region Load

        /// <summary>
        /// Entry point called by the view. The load runs through HandleWebServiceAsync, which
        /// yields a status and an error. On failure the error is saved, and a report popup is shown
        /// unless the error is an API version exception or forbidden space access. IsLoading is
        /// cleared afterwards.
        /// </summary>
        public async Task LoadVMAsync()
        {
            IsLoading = true;

            var preSynchroLoadHandle = await WebServicesService.HandleWebServiceAsync(LoadPreSynchroDataAsync());

            if (preSynchroLoadHandle.Status != HandleWebServiceStatus.Success)
            {
                await SynchronizationErrorManager.SaveExceptions(preSynchroLoadHandle.Error);

                if (!(preSynchroLoadHandle.Error is ApiException apiException && apiException.IsVersionException() ||
                    preSynchroLoadHandle.Error is SpaceAccessForbiddenException))
                {
                    await DisplayPopupService.Instance.ShowPopupAsync(
                        new SynchroReportPopup(
                            new SynchroReportViewModel(preSynchroLoadHandle.Error, new List<SiteSynchronizationResult>())));
                }
            }

            IsLoading = false;
        }

        #endregion Load
    }
}
