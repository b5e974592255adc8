/*
 * Abstract view model for a section page that shows the section's child parts as tiles, either in
 * a flat grid or in a tree, with breadcrumb, sort, search, export and navigation commands.
 * LoadVMAsync builds the breadcrumb by walking up the predecessors of the section. It then loads
 * data only for the current visualization mode: the grid comes from the navigation helper, and the
 * tree is built on a background thread. Loaded tiles are cached in _savedTiles and
 * _savedTreeTiles, with _gridLoaded and _treeLoaded recording which caches are filled. ApplySearch
 * filters those caches into ElementsVisualizationManager without reloading them. Subclasses supply
 * export, the switch to elements and, optionally, the shared areas contacts command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.SDK.ElementsVisualizer;
using BatMobile.SDK.Search;
using BatMobile.Site.Clients.SharedAreas;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Plan;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Controls.Breadcrumb;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Controls.TreeView;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Decoupage.View
{
    /// <summary>
    /// Classe abstraite de VM de cloisonnements
    /// </summary>
    public abstract class SectionViewModelBase : PageSkeletonViewModelBase,
        IExportContext,
        IElementsVisualizationContext<DecoupageBaseTileViewModel>
    {
        /// <summary>
        /// Supplies the root zone id for root navigation, the id returned by IdRoot, and the site
        /// name used as a fallback Title.
        /// </summary>
        protected readonly SiteModel _site;
        protected readonly IAccessService _accessService;
        /// <summary>
        /// Created in the constructor with a callback to the virtual GetSectionsAsync, so a
        /// subclass override changes which children the helper loads.
        /// </summary>
        protected readonly SectionNavigationHelper _navigationHelper;
        protected readonly IDecoupageResolver<DecoupageBaseTileViewModel> _tileFactory;
        
        /// <summary>
        /// Tell which mode's cache is filled. LoadVMAsync resets both, each load method sets its
        /// own at the end, and ApplySearch only filters modes whose flag is set.
        /// </summary>
        protected bool _treeLoaded;
        protected bool _gridLoaded;

        protected DateTime? _lastRefreshDate;

        // tiles en cache, réutilisables sans rechargement du serveur
        protected SolbeRia.PCL.SDK.Observable.ObservableCollectionExtended<DecoupageBaseTileViewModel> _savedTiles;
        /// <summary>
        /// Replaced by a new instance on every tree build; searches read a clone of it rather than
        /// the tree itself.
        /// </summary>
        protected Tree<DecoupageBaseTileViewModel> _savedTreeTiles;

        public SectionBaseModel Model { get; }

        public override string Title => Model?.Label ?? _site?.SiteInfos?.Name;

        public override string NavigationId => Model?.Id;

        public string IdRoot => _site.Id;

        /// <summary>
        /// The two DataNotAvailable properties depend on IsLoading, so their change notifications
        /// are raised here too.
        /// </summary>
        public override bool IsLoading
        {
            get => base.IsLoading;
            set
            {
                base.IsLoading = value;
                OnPropertyChanged("DataNotAvailable");
                OnPropertyChanged("DataNotAvailableSearch");
            }
        }

        public ElementsVisualizationManager<DecoupageBaseTileViewModel> ElementsVisualizationManager { get; set; }

        /// <summary>
        /// Computed on each read, so callers must raise their notifications after elements change.
        /// IsSearching splits the two cases: at most one is true, and both are false while loading
        /// or when any element is shown.
        /// </summary>
        public bool DataNotAvailable => !IsLoading && !ElementsVisualizationManager.IsAnyElements() && !SearchViewModel.IsSearching;
        public bool DataNotAvailableSearch => !IsLoading && !ElementsVisualizationManager.IsAnyElements() && SearchViewModel.IsSearching;
        /// <summary>
        /// LoadVMAsync adds a level only for parts that have a predecessor, so a root section has
        /// no levels and IsNotRoot is false.
        /// </summary>
        public bool IsNotRoot => ElementsVisualizationManager.Levels.Any();

        public MutexAsyncCommand<DecoupageBaseTileViewModel> ShowTileInformationCommand { get; private set; }
        public MutexAsyncCommand ShowSectionInformationCommand { get; set; }
        public MutexAsyncCommand<DecoupageBaseTileViewModel> JumpToPartCommand { get; private set; }

        public MutexAsyncCommand<Report> ExportReportCommand { get; set; }

        public MutexAsyncCommand OpenSharedAreasContactsCommand { get; set; }
        public MutexAsyncCommand SwitchToElementsCommand { get; private set; }

        public SectionViewModelBase(SiteModel site,
            SectionBaseModel section,
            IAccessService accessService,
            IDecoupageResolver<DecoupageBaseTileViewModel> tileFactory) : base(true)
        {
            _site = site;
            _accessService = accessService;
            _tileFactory = tileFactory;
            // Forwards the helper's token and section arguments unchanged to GetSectionsAsync.
            _navigationHelper = new SectionNavigationHelper(
                section,
                _tileFactory,
                async (ct, s) => await GetSectionsAsync(ct, s));
            Model = section;

            // initialisation des sources de données basiques par cloisonnement
            _savedTiles = new SolbeRia.PCL.SDK.Observable.ObservableCollectionExtended<DecoupageBaseTileViewModel>();
            _savedTreeTiles = new Tree<DecoupageBaseTileViewModel>();

            // Les tris
            var sorts = new List<ElementsVisualizationSort<DecoupageBaseTileViewModel>>()
            {
                new ElementsVisualizationSort<DecoupageBaseTileViewModel>(Wording.Skeleton.byDefault, SortMode.Default, (elts) => elts),
                new ElementsVisualizationSort<DecoupageBaseTileViewModel>(Wording.Skeleton.byType, SortMode.ByType, (elts) => elts.OrderBy((e) => e.TypeOrder).ThenBy((e) => e.Title)),
                new ElementsVisualizationSort<DecoupageBaseTileViewModel>(Wording.Skeleton.byAlpha, SortMode.Alphabetical, (elts) => elts.OrderBy((e) => e.Title))
            };

            // Les commandes
            ElementsVisualizationManager = new ElementsVisualizationManager<DecoupageBaseTileViewModel>(this, sorts)
            {
                Mode = Session.UserSettings.PreferredNavigationMode,
                SelectedSort = sorts.First((s) => s.Mode == Session.UserSettings.PreferredSortMode),
            };

            ShowTileInformationCommand = new MutexAsyncCommand<DecoupageBaseTileViewModel>(async (dbtvm) => await ShowInformationAsync(dbtvm.Model));
            // Enabled only below the root; LoadVMAsync calls ChangeCanExecute after updating the
            // levels this depends on.
            ShowSectionInformationCommand = new MutexAsyncCommand(async () => await ShowInformationAsync(Model),
                () => IsNotRoot);
            JumpToPartCommand = new MutexAsyncCommand<DecoupageBaseTileViewModel>(JumpToPartAsync);

            // Whether a report can be exported is decided by ExportHelper with this view model as
            // context.
            ExportReportCommand = new MutexAsyncCommand<Report>(LaunchExportProcessAsync, (r) => ExportHelper.CanExportReport(r, this));

            // Stays disabled unless a subclass overrides CanOpenSharedAreasContacts.
            OpenSharedAreasContactsCommand = new MutexAsyncCommand(async () => await SharedAreasContactsHelper.LaunchSharedAreasContactsEditionAsync(_site.Id, _accessService), CanOpenSharedAreasContacts);
            SwitchToElementsCommand = new MutexAsyncCommand(SwitchToElementsAsync);
        }

        private bool IsRootTile(DecoupageBaseTileViewModel tileVM)
        {
            // A tile counts as a root tile when its part is a child of this section, as every tile
            // of the grid and every top-level node of the tree (searched or not) is.
            return tileVM.Model?.PredecessorId == Model.Id;
        }

        protected virtual bool CanOpenSharedAreasContacts()
        {
            return false;
        }

        /// <summary>
        /// Charger les données ciblées, si nécesssaire...
        /// </summary>
        protected async Task LoadDataIfNecessaryAsync()
        {
            // Only the mode currently displayed is loaded; the other is loaded when the user
            // switches to it through UpdateFromSwitchAsync. Once a mode's flag is set, further
            // calls do nothing for it.
            if (ElementsVisualizationManager.Mode == VisualizationMode.Tree && _treeLoaded == false)
            {
                await BuildTreeRecursivelyAsync();
            }
            else if (ElementsVisualizationManager.Mode == VisualizationMode.Grid && _gridLoaded == false)
            {
                await LoadGridAsync();
            }
        }

        protected async Task ShowInformationAsync(PartBaseModel partBaseModel)
        {
            IsLoading = true;
            await partBaseModel.NavigateToPlanInformationsAsync(_accessService);
            IsLoading = false;
        }

        protected async Task JumpToPartAsync(DecoupageBaseTileViewModel tileVM)
        {
            await _navigationHelper.JumpToPartAsync(tileVM, IsRootTile(tileVM));
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            // Both flags are reset so every page load fetches fresh data for the displayed mode.
            _treeLoaded = false;
            _gridLoaded = false;

            var currentPart = Model;
            var levels = new List<BreadcrumbLevel>();

            // Walks up from the section until a part has no predecessor. Example: section C under
            // B under root A. Pass 1 inserts C, pass 2 inserts B before it giving [B, C], and pass
            // 3 finds A has no predecessor and stops. The root is never a level.
            while (true)
            {
                var currentPredecessor = await currentPart.GetPredecessorAsync();
                if (currentPredecessor is null) break;

                // Inserting at index 0 keeps levels ordered from top to bottom. Only the section's
                // own level, the first one inserted, is marked IsLast.
                levels.Insert(0, new BreadcrumbLevel(currentPart.Id, currentPart.Label)
                {
                    IsLast = ReferenceEquals(currentPart, Model)
                });

                currentPart = currentPredecessor;
            }

            // Replaces the previous levels, then refreshes IsNotRoot and the section information
            // command that depends on it.
            ElementsVisualizationManager.Levels.Clear();
            ElementsVisualizationManager.Levels.AddRange(levels);
            OnPropertyChanged(nameof(IsNotRoot));
            ShowSectionInformationCommand?.ChangeCanExecute();
            await LoadDataIfNecessaryAsync();
        }

        /// <summary>
        /// Charge les tuiles en mode grid.
        /// </summary>
        protected async Task LoadGridAsync(CancellationToken ct = default)
        {
            // The cache is cleared before refilling so tiles from an earlier load are not kept.
            _savedTiles.Clear();
            _savedTiles.AddRange(await _navigationHelper.BuildGridNavigationAsync(ct));

            // If a search is active, the fresh tiles are filtered before display instead of all
            // being shown.
            if (SearchViewModel.IsSearching)
            {
                ApplySearchToGrid(SearchViewModel.SearchWord);
            }
            else
            {
                ElementsVisualizationManager.UpdateElements(_savedTiles);
            }

            // The flag is set only after elements have been pushed. Notifications follow because
            // DataNotAvailable is computed from those elements.
            _gridLoaded = true;
            OnPropertyChanged("DataNotAvailable");
            OnPropertyChanged("DataNotAvailableSearch");
        }

        /// <summary>
        /// Construction récursif en background de l'arbre de navigation
        /// </summary>
        protected async Task BuildTreeRecursivelyAsync(CancellationToken ct = default)
        {
            // A new tree is built each time, so the previous instance is left as it was.
            _savedTreeTiles = new Tree<DecoupageBaseTileViewModel>();

            // The helper fills the tree on the thread pool. This await has no ConfigureAwait, so
            // the code after it resumes on the caller's synchronization context when one exists.
            await Task.Run(async () =>
            {
                await _navigationHelper.BuildTreeNavigationRecursivelyAsync(Model, _savedTreeTiles, ct);
            });

            if (SearchViewModel.IsSearching)
            {
                ApplySearchToTree(SearchViewModel.SearchWord);
            }
            else
            {
                // Only the top-level nodes of the saved tree are pushed. Their children come along
                // inside each node. TreeElements is cleared first in this branch.
                ElementsVisualizationManager.TreeElements.Clear();
                foreach (var node in _savedTreeTiles)
                {
                    ElementsVisualizationManager.TreeElements.Add(node);
                }
            }

            _treeLoaded = true;
            OnPropertyChanged("DataNotAvailable");
            OnPropertyChanged("DataNotAvailableSearch");
        }

        protected virtual async Task<IEnumerable<PartBaseModel>> GetSectionsAsync(CancellationToken ct = default,
            SectionBaseModel section = null)
        {
            // A null section means the current Model, as in the helper's calls.
            section ??= Model;
            var children = await section.LoadAbstractProjectsAsync(ct).NoSync();
            return children;
        }

        /// <summary>
        /// Mise à jour du type de visualisation
        /// </summary>
        public async Task UpdateFromSwitchAsync()
        {
            // Saves the chosen mode and sort to the user settings, falling back to the Default
            // sort when none is selected. It then loads the newly chosen mode's data if it has not
            // been loaded yet.
            IsLoading = true;
            Session.UserSettings.PreferredNavigationMode = ElementsVisualizationManager.Mode;
            Session.UserSettings.PreferredSortMode = ElementsVisualizationManager.SelectedSort?.Mode ?? SortMode.Default;
            await Session.UserSettings.SaveForImport();
            await LoadDataIfNecessaryAsync();
            IsLoading = false;
        }

        /// <summary>
        /// Navigation vers la racine du site
        /// </summary>
        public async Task JumpToRootAsync()
        {
            await _navigationHelper.JumpBackToSectionAsync(_site.RootZoneId);
        }

        /// <summary>
        /// False when the current section is already the site's root zone.
        /// </summary>
        public bool CanJumpToRoot()
        {
            return _site.RootZoneId != Model.Id;
        }

        /// <summary>
        /// Saut arrière la liste des breadcrumbs jusqu'à la section cible
        /// </summary>
        public async Task JumpBackToElementAsync(BreadcrumbLevel level)
        {
            // A level's Id is the part id set in LoadVMAsync.
            await _navigationHelper.JumpBackToSectionAsync(level.Id);
        }

        /// <summary>
        /// Navigation vers la section cible
        /// </summary>
        public async Task JumpToElementAsync(DecoupageBaseTileViewModel tileVM)
        {
            await _navigationHelper.JumpToPartAsync(tileVM, IsRootTile(tileVM));
        }

        public bool CanSwitchDisplayMode() => true;
        public bool IsBreadcrumbVisible() => true;

        /// <summary>
        /// Filters a clone of the cached tree, so _savedTreeTiles keeps its full structure for
        /// later searches.
        /// </summary>
        private void ApplySearchToTree(string searchWord)
        {
            ElementsVisualizationManager.TreeElements.Clear();
            var clone = _savedTreeTiles.Clone();

            // The clone's nodes as a flat list; each node gets the search word, and the filter
            // runs over this list.
            var flatNodes = clone.GetChildren(false).OfType<INode<DecoupageBaseTileViewModel>>().ToList();
            foreach (var node in flatNodes)
            {
                node.Data.SearchingWord = searchWord;
            }

            // An empty or null word shows every top-level node of the clone, as in an unfiltered
            // load.
            if (string.IsNullOrEmpty(searchWord))
            {
                foreach (var node in clone)
                {
                    ElementsVisualizationManager.TreeElements.Add(node);
                }
            }
            else
            {
                // The helper matches the word against each node's text from PartToString.
                var filteredNodes = _navigationHelper.FilterTreeNodes(searchWord, flatNodes, PartToString);
                foreach (var node in filteredNodes)
                {
                    ElementsVisualizationManager.TreeElements.Add(node);
                }
            }
        }

        private void ApplySearchToGrid(string searchWord)
        {
            ElementsVisualizationManager.Elements.Clear();
            // Copies the list, but the tiles in it are the cached ones, so setting SearchingWord
            // also changes the tiles in _savedTiles.
            var filteredElements = new List<DecoupageBaseTileViewModel>(_savedTiles);
            foreach (var c in filteredElements)
            {
                c.SearchingWord = searchWord;
            }
            // Only tiles whose global description matches the word are kept.
            filteredElements = SearchService.FilterList(searchWord, filteredElements, PartToString);
            ElementsVisualizationManager.UpdateElements(filteredElements);
        }

        /// <summary>
        /// A tile's searchable text is its global description.
        /// </summary>
        private string PartToString(DecoupageBaseTileViewModel part)
        {
            return part.GetGlobalDescription();
        }

        /// <summary>
        /// Filters only the modes already loaded and calls no server. A mode loaded later applies
        /// the current search itself, because both load methods check IsSearching.
        /// </summary>
        public override Task ApplySearch(string searchWord)
        {
            IsLoading = true;

            if (_gridLoaded)
            {
                ApplySearchToGrid(searchWord);
            }

            if (_treeLoaded)
            {
                ApplySearchToTree(searchWord);
            }

            OnPropertyChanged("DataNotAvailable");
            OnPropertyChanged("DataNotAvailableSearch");
            IsLoading = false;
            // The work is synchronous, so a completed task is returned.
            return Task.FromResult(true);
        }

        #region IExportContext

        public abstract ExportContextBase GetExportContext(Report report);

        protected abstract bool CanExportReport(Report report);

        /// <summary>
        /// Run by ExportReportCommand with the report selected by the user.
        /// </summary>
        protected abstract Task LaunchExportProcessAsync(Report report);

        /// <summary>
        /// Passer à la visualisation des Eléments
        /// </summary>
        protected abstract Task SwitchToElementsAsync();

        #endregion
    }
}
