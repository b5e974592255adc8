/*
 * View model for one section of a site: it loads the section's child parts, narrows them by user
 * role and module, turns them into tiles through the resolver and shows them sorted. LoadVMAsync
 * appends the same tiles to `_savedTiles` and `Tiles`. ApplySearch rebuilds `Tiles` from
 * `_savedTiles`. ReverseLoadVMAsync reads returned navigation data recorded since the last refresh
 * and resets progress, completion or photo on the tiles it affects. A site synchronization clears
 * both lists and reloads them, and while it runs it counts as loading and disables navigation.
 */
using BatMobile.Modules;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.ReservesList;
using System;
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Search;
using BatMobile.SDK.Utils;
using BatMobile.Site.GrillesCotation.Navigation;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Synchronization;
using SolbeRia.PCL.SDK.Observable;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Decoupage.View
{
    public class SectionViewModel : PageSkeletonViewModelBase
    {
        private SiteModel _site;
        private ObservableCollectionExtended<PartBaseTileVM> _tiles;
        /// <summary>
        /// Full list of loaded tiles that searches filter from; `Tiles` holds only what is
        /// currently shown.
        /// </summary>
        private ObservableCollectionExtended<PartBaseTileVM> _savedTiles;
        /// <summary>
        /// Null until ReverseLoadVMAsync first completes; it limits the returned-data history to
        /// entries after the previous refresh.
        /// </summary>
        private DateTime? _lastRefreshDate;
        private bool _isSynchronizationRunning;

        protected IReserveAccessService _reserveAccessService;
        protected IDecoupageResolver<PartBaseTileVM> _tileFactory;

        public SectionBaseModel Model { get; set; }

        public ObservableCollectionExtended<PartBaseTileVM> Tiles
        {
            get => _tiles;
            set
            {
                _tiles = value;
                OnPropertyChanged(nameof(Tiles));
            }
        }

        /// <summary>
        /// Both flags are false while loading or when `Tiles` is null; they differ only by whether
        /// a search is active, so at most one of them is true.
        /// </summary>
        public bool DataNotAvailable => !IsLoading && Tiles != null && !Tiles.Any() && !SearchViewModel.IsSearching;

        public bool DataNotAvailableSearch => !IsLoading && Tiles != null && !Tiles.Any() && SearchViewModel.IsSearching;

        public bool IsSynchronizationRunning
        {
            get => _isSynchronizationRunning;
            set
            {
                _isSynchronizationRunning = value;
                // Navigation both ways is blocked for as long as synchronization runs, and
                // IsLoading is notified because its getter includes this flag.
                AppViewModel.Instance.ToggleForwardNavigation(!value);
                AppViewModel.Instance.ToggleBackwardNavigation(!value);
                OnPropertyChanged(nameof(IsLoading));
                OnPropertyChanged(nameof(IsSynchronizationRunning));
            }
        }

        public override bool IsLoading
        {
            // Loading covers both the base flag and synchronization, so clearing the base flag
            // leaves IsLoading true while a sync is still running.
            get => base.IsLoading || IsSynchronizationRunning;
            set
            {
                base.IsLoading = value;
                OnPropertyChanged(nameof(DataNotAvailable));
                OnPropertyChanged(nameof(DataNotAvailableSearch));
            }
        }

        /// <summary>
        /// Falls back from the section label to the site name, and to null if neither exists.
        /// </summary>
        public override string Title => Model?.Label ?? _site?.SiteInfos?.Name;

        public override string NavigationId => Model?.Id;

        public ICommand SwitchToReservesCommand { get; private set; }

        public MutexAsyncCommand SynchroSiteCommand { get; set; }

        public MutexAsyncCommand ScanCodeCommand { get; set; }

        public SectionViewModel(SiteModel chantier, SectionBaseModel section, IReserveAccessService accessService, IDecoupageResolver<PartBaseTileVM> tileFactory) : base(true)
        {
            Model = section;
            _site = chantier;
            _reserveAccessService = accessService;
            _tileFactory = tileFactory;
            _savedTiles = new ObservableCollectionExtended<PartBaseTileVM>();
            Tiles = new ObservableCollectionExtended<PartBaseTileVM>();

            SwitchToReservesCommand = new Command(async () => await SwitchToReservesAsync());

            SynchroSiteCommand = new MutexAsyncCommand(SynchroSiteAsync, CanSynchronize);

            ScanCodeCommand = new MutexAsyncCommand(ApplicationServices.ScanQRCode);
        }

        private bool CanSynchronize()
        {
            // Synchronization is offered only to subcontractors, and only on the section that is
            // the site's root zone.
            return ApplicationServices.Session.CurrentUser.IsSubcontractor() && Model.Id.Equals(_site.RootZoneId);
        }

        private async Task RefreshAfterSynchroAsync()
        {
            // Both lists must be emptied first because LoadVMAsync only appends with AddRange;
            // without this every tile would appear twice after a sync.
            Tiles.Clear();
            _savedTiles.Clear();
            await LoadVMAsync(null);
        }

        private async Task SynchroSiteAsync()
        {
            // The helper gets a callback that toggles IsSynchronizationRunning and the refresh to
            // run after synchronizing.
            await SingleSiteSynchronizationHelper.TrySynchroSiteAsync(_site, (loading) => IsSynchronizationRunning = loading, RefreshAfterSynchroAsync);
        }

        private async Task SwitchToReservesAsync()
        {
            var navPresenter = new ReserveListToSectionNavPresenter(_site, _reserveAccessService, _tileFactory, Model);
            var reservesListVM = new ReservesListViewModel(_reserveAccessService, _site, Model, navPresenter, null);
            var navigationPage = new ReservesListPage(reservesListVM, true);

            await AppViewModel.Instance.NavigateAsync(navigationPage);
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            // The list is built on a thread-pool task and only added to the observable collections
            // after the await.
            List<PartBaseTileVM> tiles = new List<PartBaseTileVM>();

            await Task.Run(async () =>
            {
                var models = await Model.LoadAbstractProjectsAsync(ct);

                // Remove empty sections if user is subcontractor
                if (ApplicationServices.Session.CurrentUser.IsSubcontractor())
                {
                    // One GetReservesAsync call per child, awaited in turn; children with no
                    // reserves are dropped.
                    List<PartBaseModel> notEmptySections = new List<PartBaseModel>();

                    foreach (var section in models)
                    {
                        var reserves = await _reserveAccessService.GetReservesAsync(_site, section, ct);
                        if (reserves.Any())
                            notEmptySections.Add(section);
                    }
                    models = notEmptySections;
                }

                // In the GDC module only zones and biens are kept; this runs after the
                // subcontractor filter, so both filters can narrow the same list.
                if (_reserveAccessService is IReserveCreateService && (_reserveAccessService as IReserveCreateService).ReserveModule.GetModule() == ApplicationModule.GDC)
                {
                    List<PartBaseModel> sectionsToShow = new List<PartBaseModel>();
                    foreach (var model in models)
                    {
                        if (model is ZoneModel || model is BienModel)
                            sectionsToShow.Add(model);
                    }
                    models = sectionsToShow;
                }

                // Models that resolve to null are already removed by ModelToViewModel; each tile
                // gets the load's cancellation token.
                foreach (var tile in ModelToViewModel(models, _tileFactory))
                {
                    tile.SetCancellationToken(ct);
                    tiles.Add(tile);
                }
                // Sorted by TypeOrder first, then alphabetically by Title within equal TypeOrder
                // values.
                tiles = tiles.OrderBy(s => s.TypeOrder).ThenBy(s => s.Title).ToList();
            });

            // Both collections hold the same tile instances, so state set on a tile, such as its
            // search word or a reset, shows in both.
            _savedTiles.AddRange(tiles);
            Tiles.AddRange(tiles);

            OnPropertyChanged(nameof(DataNotAvailable));
            OnPropertyChanged(nameof(DataNotAvailableSearch));
        }

        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default)
        {
            // Sets ensure a tile matched by several rules is reset only once.
            var tilestoRefreshPhoto = new HashSet<PartBaseTileVM>();
            var tilestoRefreshAvancement = new HashSet<PartBaseTileVM>();
            var tilesToRefreshCompletion = new HashSet<PartBaseTileVM>();

            await Task.Run(async () =>
            {
                var reserveActionParameters = AppViewModel.Instance.ReturnedDataHistory.GetFrom(_lastRefreshDate).OfType<ReserveActionParameter>();
                var navigationParameters = AppViewModel.Instance.ReturnedDataHistory.GetFrom(_lastRefreshDate).OfType<GdcNavigationParameter>();

                var reserveActions = reserveActionParameters.SelectMany(a => a.DocumentActions).ToList();
                var reserveActionsIds = reserveActions.Select(ract => ract.Id).ToList();
                // Container ids of the changed reserves, compared below with the ids of plans
                // under section tiles.
                var modifiedContainers = reserveActions.Select(a => a.ContainerId).ToList();

                foreach (var tile in Tiles)
                {
                    ct.ThrowIfCancellationRequested();
                    tile.SetCancellationToken(ct);
                    // Tiles without a photo are refreshed on every return, whatever data came
                    // back.
                    if (!tile.IsPhotoAvailable)
                        tilestoRefreshPhoto.Add(tile);

                    if (reserveActionParameters.Any())
                    {
                        // Plan and bien tiles are matched by their reserve ids and section tiles
                        // by their child plans; the else-if chain stops at the first rule whose
                        // type and match both hold.
                        if (tile.Model is PlanModel planModel && (await planModel.GetAllReserveIds()).Intersect(reserveActionsIds).Any())
                        {
                            tilestoRefreshAvancement.Add(tile);
                        }
                        else if (tile.Model is BienModel bienModel && (await bienModel.GetAllReserveIds()).Intersect(reserveActionsIds).Any())
                        {
                            tilestoRefreshAvancement.Add(tile);
                        }
                        else if (tile.Model is SectionBaseModel section && (await section.GetChildrenOfTypeAsync<PlanModel>(ct)).Select(p => p.Id).Intersect(modifiedContainers).Any())
                        {
                            tilestoRefreshAvancement.Add(tile);
                        }
                    }
                    // Completion is reset for GDC tiles whose bien was returned, or whose section
                    // contains such a bien.
                    if (tile.IsInGDCModule && navigationParameters.Any())
                    {
                        if (tile.Model is BienModel bienModel && navigationParameters.Select(b => b.BienId).Contains(bienModel.Id))
                            tilesToRefreshCompletion.Add(tile);
                        else if (tile.Model is SectionBaseModel section && (await section.GetChildrenOfTypeAsync<BienModel>(ct)).Select(p => p.Id).Intersect(navigationParameters.Select(b => b.BienId).ToList()).Any())
                            tilesToRefreshCompletion.Add(tile);
                    }
                    // Tiles still counting always get their progress reset.
                    if (tile.IsCounting)
                        tilestoRefreshAvancement.Add(tile);
                }
            }, ct);

            // The resets run after the background task, back on the calling context.
            foreach (var tile in tilestoRefreshAvancement)
            {
                tile.ResetAvancement();
            }

            foreach (var tile in tilesToRefreshCompletion)
            {
                tile.ResetCompletion();
            }

            foreach (var tile in tilestoRefreshPhoto)
            {
                tile.RefreshPhoto();
            }
            // Only reached when the scan finishes; a cancellation throws before this, so the next
            // call looks at the same history again.
            _lastRefreshDate = DateTime.UtcNow;
        }

        public static IEnumerable<PartBaseTileVM> ModelToViewModel(IEnumerable<PartBaseModel> models, IDecoupageResolver<PartBaseTileVM> tileFactory)
        {
            // Wrapped in a List so callers that enumerate twice do not resolve every model again.
            return new List<PartBaseTileVM>(models.Select(project => project.Resolve(tileFactory)).Where(item => item != null));
        }

        public override Task ApplySearch(string searchWord)
        {
            // Each tile is matched on its global description.
            Func<PartBaseTileVM, string> toString = (part) => part.GetGlobalDescription();

            IsLoading = true;

            // Filtering always restarts from `_savedTiles`, so widening a search after narrowing
            // it brings tiles back.
            Tiles.Clear();

            var filtered = new List<PartBaseTileVM>(_savedTiles);

            foreach (var item in filtered)
            {
                // The search word is set on every saved tile, including those the filter removes.
                item.SearchingWord = searchWord;
            }

            filtered = SearchService.FilterList(searchWord, filtered, toString);

            Tiles.AddRange(filtered);

            OnPropertyChanged(nameof(DataNotAvailable));
            OnPropertyChanged(nameof(DataNotAvailableSearch));

            IsLoading = false;

            // The work is synchronous, so an already completed task is returned.
            return Task.FromResult(true);
        }

        public override async Task<bool> NavigateBackAsync()
        {
            // Subcontractors go back with the site id as returned data; other users take the
            // default back navigation.
            if (ApplicationServices.Session.CurrentUser.IsSubcontractor())
            {
                return await NavigateBackWithDataAsync(new SiteIdNavigationParameter(_site.Id));
            }
            else
            {
                return await base.NavigateBackAsync();
            }
        }
    }
}
