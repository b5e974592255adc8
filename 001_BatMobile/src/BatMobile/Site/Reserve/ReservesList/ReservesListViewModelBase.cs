using BatMobile.Database;
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.FormTemplates;
using BatMobile.Referentiel;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.GDC;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.OPR;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using Humanizer;
using MoreLinq;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Forms;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.ReservesList
{
    /// <summary>
    /// Abstract ViewModel of the reserves list page and the alternative list page (map and cascade)
    /// </summary>
    public abstract class ReservesListViewModelBase : PageSkeletonViewModelBase, IExportContext
    {
        /// <summary>
        /// Weak event Handler for <see cref="DisplayedReserves"/> collection changes. 
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _displayedReserveCollectionChangedHandler;

        /// <summary>
        /// Weak event handler for <see cref="FiltersVM"/> visibility changed.
        /// </summary>
        private WeakEventHandler<EventArgs> _filtersVMVisibilityChangedHandler;

        #region PUBLIC FIELDS AND PROPERTIES

        /// <summary>
        /// All the reserves that are available for the ReservesListPage.
        /// It containes all the reserve VM loads from the database
        /// But some of them are not available for filters
        /// </summary>
        public List<ReserveItemViewModel> AllReservesAvailable;

        /// <summary>
        /// The columns template.
        /// </summary>
        public ReservesListColumnsTemplateViewModel ColumnsTemplate { get; set; }

        /// <summary>
        /// The SortSearch Service.
        /// </summary>
        public ReservesListSortSearchViewModel SortSearchViewModel { get; set; }

        /// <summary>
        /// Only available with splitview in ReserveHomePage
        /// </summary>
        public IListAltViewNavPresenter AltNavPresenter { get; set; }

        /// <summary>
        /// Is the AltNav available ?
        /// </summary>
        public bool AltNavAvailable => AltNavPresenter != null;
        #endregion

        #region PROPERTIES

        /// <summary>
        /// The collection of displayed reserves in the NTV.
        /// </summary>
        public ObservableCollectionExtended<ReserveItemViewModel> DisplayedReserves { get; set; }

        /// <summary>
        /// Filters
        /// </summary>
        public FiltersViewModel FiltersVM { get; set; }

        /// <summary>
        /// Instance of ReservesFiltersService use to configure filters
        /// </summary>
        public ReservesFiltersService ReservesFiltersService { get; set; }

        /// <summary>
        /// Selected Reserve VM in the NTV.
        /// </summary>
        public ReserveItemViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Is no data available flag.
        /// </summary>
        public bool NoDataAvailable
        {
            get => _noDataAvailable;
            set
            {
                _noDataAvailable = value;
                OnPropertyChanged(nameof(NoDataAvailable));
                OnPropertyChanged(nameof(ShowList));
            }
        }

        /// <summary>
        /// Is no research results flag.
        /// </summary>
        public bool NoSearchResult
        {
            get => _noSearchResult;
            set
            {
                _noSearchResult = value;
                OnPropertyChanged(nameof(NoSearchResult));
                OnPropertyChanged(nameof(ShowList));
            }
        }

        /// <summary>
        /// Is ReminderMode active.
        /// </summary>
        public virtual bool IsReminderModeActive {get; set; }

        /// <summary>
        /// Is BulkEdition Mode active.
        /// </summary>
        public virtual bool IsBulkEditionModeActive { get; set; }

        public bool IsSelectionModeActive => IsBulkEditionModeActive || IsReminderModeActive;
        /// <summary>
        /// Show the list or no data/search available message ?
        /// </summary>
        public bool ShowList => !NoSearchResult && !NoDataAvailable;

        /// <summary>
        /// Retrieves the number of active filters.
        /// </summary>
        public int FiltersCounter
        {
            get => _filtersCounter;
            set
            {
                _filtersCounter = value;
                OnPropertyChanged(nameof(FiltersCounter));
                OnPropertyChanged(nameof(ShowFiltersCounter));
            }
        }
        public bool ShowFiltersCounter => FiltersCounter > 0;

        /// <summary>
        /// OutBound command to the alt page (Cascade/Map)
        /// </summary>
        public Command SwitchToAltPageCommand { get; set; }

        /// <summary>
        /// Command to open the filters
        /// </summary>
        public MutexAsyncCommand OpenFiltersCommand { get; set; }

        /// <summary>
        /// Current visible template.
        /// </summary>
        public TemplateSize CurrentTemplateSize { get; set; }

        /// <summary>
        /// Command to open a reserve in a form view
        /// </summary>
        public MutexAsyncCommand OpenReserveInFormCommand {get; set;}

        /// <summary>
        /// Command to export reserves data 
        /// </summary>
        public MutexAsyncCommand<Report> ExportReservesReportCommand { get; set; }

        #endregion

        #region FIELDS
        /// <summary>
        /// The filters drawer displaying all filters options.
        /// </summary>
        protected FiltersDrawer _filtersDrawer;

        /// <summary>
        /// Serialized instance of <see cref="ReservesListColumnsTemplateViewModel"/>.
        /// </summary>
        protected SerializedListColumns _serializedColumnsTemplate;

        /// <summary>
        /// Selected Reserve VM;
        /// </summary>
        private ReserveItemViewModel _selectedItem;

        /// <summary>
        /// Var for the is no data available flag.
        /// </summary>
        protected bool _noDataAvailable;

        /// <summary>
        /// Var for the is no research results flag.
        /// </summary>
        protected bool _noSearchResult;

        /// <summary>
        /// The filters counter.
        /// </summary>
        private int _filtersCounter;

        /// <summary>
        /// Selected items count.
        /// </summary>
        protected int _selectedItemsCount;

        /// <summary>
        /// <inheritdoc cref="IReserveAccessService"/>.
        /// </summary>
        protected IReserveAccessService _reserveAccessService;
        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="accessService"><inheritdoc cref="IReserveAccessService"/></param>
        public ReservesListViewModelBase(IReserveAccessService accessService) : base(true)
        {
            _reserveAccessService = accessService;
            DisplayedReserves = new ObservableCollectionExtended<ReserveItemViewModel>();
            _displayedReserveCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(DisplayedReserves_CollectionChanged);
            DisplayedReserves.CollectionChanged += _displayedReserveCollectionChangedHandler.Handler;
            AllReservesAvailable = new List<ReserveItemViewModel>();
            // SortSearchViewModel must exist before ColumnsTemplate, which takes its SortColumn.
            SortSearchViewModel = new ReservesListSortSearchViewModel(this, () => DisplayedReserves, UpdateDisplayedReserves);
            ColumnsTemplate = new ReservesListColumnsTemplateViewModel(ResetListFromColumnChoiceNoFilter, SortSearchViewModel.SortColumn, this);
            OpenFiltersCommand = new MutexAsyncCommand(OpenFiltersAsync);
            ReservesFiltersService = new ReservesFiltersService(accessService);
            OpenReserveInFormCommand = new MutexAsyncCommand<ReserveItemViewModel>(OpenReserveInFormAsync);
            ExportReservesReportCommand = new MutexAsyncCommand<Report>(async r => await ExportHelper.LaunchReservesExportProcessAsync(r, Reserve.Export.Options.ReportRequestSource.List, this), r => ExportHelper.CanExportReport(r, this));
        }

        #endregion

        #region ABSTRACT

        public abstract ExportContextBase GetExportContext(Report report);

        /// <summary>
        /// Get all the reserves that must be in the DisplayedReserves property.
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <returns><inheritdoc cref="ReserveItemViewModel"/></returns>
        public abstract Task<IEnumerable<ReserveItemViewModel>> GetReservesAsync(System.Threading.CancellationToken token = default);

        #endregion

        #region VIRTUAL

        /// <summary>
        /// Open the reserve in its form view
        /// </summary>
        private Task OpenReserveInFormAsync(ReserveItemViewModel reserveItemVM)
            => reserveItemVM.OpenInFormAsync(_reserveAccessService as ReserveAccessServiceBase, DisplayedReserves);

        protected virtual void ReserveSelectionChanged(object sender, EventArgs e)
        {
            // Update the number of actions with the reserves selected.
            _selectedItemsCount = DisplayedReserves.Count(r => r.SelectedForAction);
        }

        /// <summary>
        /// Get only filters items
        /// </summary>
        /// <returns>Filters Items</returns>
        protected IEnumerable<FilterViewModelBase> GetFilters()
            => FiltersVM.Filters;

        /// <summary>
        /// Get sorted column id if any is sorted
        /// </summary>
        protected string GetSortedColumnId()
            => SortSearchViewModel.GetAllColumns().FirstOrDefault(c => c.IsSorted)?.ColumnID;

        /// <summary>
        /// Determine if main report (FicheReserve or RapportReserve) export is available
        /// </summary>
        protected virtual bool CanExportReservesReport(Report report)
        {
            // An empty list is never exportable.
            var canExport = DisplayedReserves.Any();

            // Only RapportReserves and FicheReserve carry the service and user rule. Every other
            // report needs just a non-empty list.
            if (report.In(Report.RapportReserves, Report.FicheReserve))
                canExport = canExport &&
                    (
                        /* Users that are not subcontractors can export on OPR / OBVOBEX services,
                         * subcontractors on any service but the subcontractor global one
                         */
                        (!Session.CurrentUser.IsSubcontractor()
                         && (_reserveAccessService is OprReserveAccessService
                             || _reserveAccessService is ObvobexReserveAccessService)
                        )
                        || (
                            Session.CurrentUser.IsSubcontractor()
                            && _reserveAccessService is not SubcontractorGlobalReserveAccessService
                        )
                    );

            return canExport;
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// Open the Filters.
        /// </summary>
        private async Task OpenFiltersAsync()
        {
            await DisplayPopupService.Instance.PushPopupAsync(_filtersDrawer);
        }

        /// <summary>
        /// Filters Visibility handler, used to refresh Columns Visibility
        /// </summary>
        private void FiltersVisibilityHandler_VisibilityChanged(object sender, EventArgs e)
        {
            if (sender is FilterColumnVisibilityViewModel filterColumn)
            {
                // A visibility filter maps to the column at the same position in the indexed
                // filters, shifted by one when a "SiteListId" column exists. Example: the filter
                // at index 2 maps to column 3 when "SiteListId" is present, or to column 2
                // otherwise. The filter must be among the indexed filters, and the column position
                // must exist, or ElementAt throws.
                var columnToChange = ColumnsTemplate.Columns.ElementAt(FiltersVM.GetIndexedFilters().IndexOf(filterColumn) + (ColumnsTemplate.Columns.Any(column => column.ColumnID == "SiteListId") ? 1 : 0));

                columnToChange.IsVisible = filterColumn.IsVisible;
            }
        }

        /// <summary>
        /// Handler on filters drawer closed, refresh set reserves with the filter service and apply them.
        /// Update displayed reserves
        /// </summary>
        private async void FiltersDrawer_OnDrawerClosed(object sender, EventArgs e)
        {
            // The reserves are recomputed only when the filters changed while the drawer was open.
            if (FiltersVM.HasChanged)
            {
                await RefreshReservesWithFiltersAsync();
                // Reset after the refresh, so closing the drawer again without changes does
                // nothing.
                FiltersVM.ResetHasChanged();
            }
        }

        /// <summary>
        /// Init the filters.
        /// </summary>
        protected async Task InitFiltersAsync()
        {
            // FiltersVM must be set before LoadColumns, which does nothing while FiltersVM is
            // null.
            FiltersVM = new FiltersViewModel();
            var items = await ReservesFiltersService.GetFilterItemsAsync();
            FiltersVM.LoadVM(items);
            _filtersVMVisibilityChangedHandler = new WeakEventHandler<EventArgs>(FiltersVisibilityHandler_VisibilityChanged);
            FiltersVM.VisibilityChanged += _filtersVMVisibilityChangedHandler.Handler;
            LoadColumns();
            // The drawer is built last, on the filters just loaded.
            InitFiltersDrawer();
        }

        /// <summary>
        /// Init the filters drawer and add filters drawer handler.
        /// </summary>
        protected void InitFiltersDrawer()
        {
            _filtersDrawer = new FiltersDrawer(FiltersVM);
            _filtersDrawer.OnDrawerClosed += FiltersDrawer_OnDrawerClosed;
        }

        /// <summary>
        /// Refresh set reserves with the filter service.
        /// </summary>
        protected void RefreshFiltersReserves()
        {
            // Hands the current full list back to the filters service, for example after
            // AllReservesAvailable is replaced.
            FiltersVM.RefreshLoading();
            ReservesFiltersService.SetReserves(AllReservesAvailable);
        }

        /// <summary>
        /// Refresh the reserves with the filters and the Searh/Sort.
        /// </summary>
        public async Task RefreshReservesWithFiltersAsync()
        {
            // Filters are applied first, then the confirmed search and the sort on what remains.
            var reserves = ReservesFiltersService.ApplyFiltersToReserves(AllReservesAvailable, FiltersVM.Filters);
            var finalReserves = await SortSearchViewModel.ApplySortAndSearchAsync(reserves, SearchViewModel.ConfirmedSearchWord);

            UpdateDisplayedReserves(finalReserves);

            // Update FiltersCounter
            FiltersCounter = FiltersVM.ActiveFiltersCount;
        }

        /// <summary>
        /// Handler for the <see cref="DisplayedReserves"/> collection changes.
        /// </summary>
        protected virtual void DisplayedReserves_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clearing the list also raises this handler while the count is zero, so these flags
            // can flip before items are added back. NoSearchResult needs a search in progress, a
            // non-empty search word and no rows.
            NoSearchResult = SearchViewModel.IsSearching && !string.IsNullOrEmpty(SearchViewModel.SearchWord) && DisplayedReserves.Count == 0;
            // This reads NoSearchResult just set above, so the two flags are never both true.
            // Example: searching "abc" with no match sets NoSearchResult and leaves
            // NoDataAvailable false.
            NoDataAvailable = !NoSearchResult && DisplayedReserves.Count == 0;

            // Export availability depends on DisplayedReserves being non-empty, so it is
            // re-evaluated on every change. The null check is there because the handler is
            // subscribed before the command is created in the constructor.
            ExportReservesReportCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// Update the displayed reserves with the modified list.
        /// </summary>
        protected void UpdateDisplayedReserves(IEnumerable<ReserveItemViewModel> items)
        {
            // Clear the Displayed reserves.
            DisplayedReserves.Clear();
            // And add reserves processed
            DisplayedReserves.AddRange(items);
        }

        #endregion

        #region PROTECTED

        /// <summary>
        /// Override of UnloadAsync, don't forget to reset VM.
        /// </summary>
        protected override async Task UnloadAsync()
        {
            // FiltersVM and its handler are only created in InitFiltersAsync, which must have run
            // before unloading.
            await base.UnloadAsync();
            // The same Handler instances stored at subscription are removed here.
            FiltersVM.VisibilityChanged -= _filtersVMVisibilityChangedHandler.Handler;
            DisplayedReserves.CollectionChanged -= _displayedReserveCollectionChangedHandler.Handler;

            // Column choices are saved only when a saved template was attached.
            if (_serializedColumnsTemplate != null)
            {
                await _serializedColumnsTemplate.Save();
            }
        }

        /// <summary>
        /// Override of ReverseLoadVMAsync, don't forget to reset VM.
        /// </summary>
        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, System.Threading.CancellationToken ct = default)
        {
            // Each returned action is handled in turn. A cancelled action is skipped entirely. An
            // action with an empty Id updates no row, but its RefreshNext and AddNext flags are
            // still handled below.
            if (returnedData is ReserveActionParameter rAct)
                foreach (var docAct in rAct.DocumentActions)
                {
                    if (docAct.Action.HasFlag(DocumentAction.Cancelled))
                        continue;

                    if (string.IsNullOrEmpty(docAct.Id))
                    {
                        // No reserve to update in the list
                    }
                    // Added
                    else if (docAct.Action.HasFlag(DocumentAction.Added))
                    {
                        // The reference is weak. If its target is gone, nothing is added.
                        if (docAct.DocumentReference.TryGetTarget(out ReserveModelBase bM))
                        {
                            var newReserveVM = new ReserveItemViewModel(bM, _reserveAccessService.ModuleContext);
                            await newReserveVM.LoadAsync();
                            AllReservesAvailable.Add(newReserveVM);
                            DisplayedReserves.Add(newReserveVM);
                        }
                    }
                    // Removed
                    else if (docAct.Action.HasFlag(DocumentAction.Deleted))
                    {
                        // Get the reserve in the display level
                        var reserveVM = DisplayedReserves.FirstOrDefault(i => i.Model.Id == docAct.Id);

                        if (reserveVM != null)
                        {
                            AllReservesAvailable.Remove(reserveVM);
                            DisplayedReserves.Remove(reserveVM);
                        }
                    }
                    // Modified
                    else if (docAct.Action.HasFlag(DocumentAction.Modified))
                    {
                        // Get the reserve in the display level
                        var reserveVM = DisplayedReserves.FirstOrDefault(i => i.Model.Id == docAct.Id);

                        if (reserveVM != null)
                        {
                            // Process sorting
                            var processedReserves = ReservesFiltersService.ApplyFiltersToReserves(new List<ReserveItemViewModel>() { reserveVM }, FiltersVM.Filters);

                            var reserveSortedAndSearched = (await SortSearchViewModel.FilterListOnSearchAsync(processedReserves.ToList(), SearchViewModel.ConfirmedSearchWord)).ToList();

                            // Sort reserves.
                            processedReserves = reserveSortedAndSearched;
                            // Force the refresh.
                            reserveVM.Refresh();

                            // If no reserve available, remove it.
                            if (!processedReserves.Any())
                                DisplayedReserves.Remove(reserveVM);
                        }
                    }

                    // If defined, refresh the reserve right after the one that has been modified
                    if (docAct.Action.HasFlag(DocumentAction.RefreshNext))

                        if (docAct.DocumentReference.TryGetTarget(out ReserveModelBase resParam) && resParam is not null)

                            // Get the reserve right after the one that has been modified
                            AllReservesAvailable.Where(item => item.Model.PreviousReserveId == resParam.Id)
                                .ToList()
                                .ForEach(r => r.Refresh());

                    // Create thats requires to open then a edit reserve
                    if (docAct.Action.HasFlag(DocumentAction.AddNext)
                        && docAct.DocumentReference.TryGetTarget(out ReserveModelBase resModel))
                    {
                        IsLoading = true;

                        IReserveCreateService createService = null;
                        ReserveEditionViewModelBase reserveVM = null;

                        PlanModel plan = null;
                        BienModel idBien = null;

                        // Only GDC and OPR models get a create service here. Any other model type
                        // leaves createService null, and the call below throws.
                        if (resModel is GrillesCotation.ReserveGdc.ReserveGdcModel reserveGdc)
                        {
                            // GDC reserves need their bien to place the new point. plan stays null
                            // for them.
                            idBien = await LazySerialization.GetAsync<BienModel>(reserveGdc.IdBien);
                            createService = new GdcReserveAccessService(_reserveAccessService.ModuleContext);
                        }
                        else if (resModel is Reserve.OPR.ReserveOprModel reserveOpr)
                        {
                            plan = await LazySerialization.GetAsync<PlanModel>(reserveOpr.IdPlan);
                            // An OPR reserve flagged IsObvobex is created through the OBVOBEX service, any
                            // other through the OPR service.
                            createService = reserveOpr.IsObvobex
                                ? new ObvobexReserveAccessService(_reserveAccessService.ModuleContext)
                                : new OprReserveAccessService(_reserveAccessService.ModuleContext);
                        }

                        var site = await resModel.GetRootAsync();

                        // The tuple holds the new reserve, an optional point and the plan for that
                        // point.
                        var nextReserveTuple = await createService.CreateReserveSuivanteAsync(site, resModel, plan);
                        var nextReserve = nextReserveTuple.Item1;
                        var point = nextReserveTuple.Item2;
                        var poiPlan = nextReserveTuple.Item3;

                        // The location models for the create process.
                        PositionnableItemModel poi = null;
                        // Process depending of the type of reserve
                        if (nextReserve is GrillesCotation.ReserveGdc.ReserveGdcModel resGdcSuivant)
                        {
                            // A location item is created only when both a point and a plan were
                            // returned. Otherwise the form starts without a location.
                            if (point != null && poiPlan != null)
                            {
                                var pos = await idBien.CreatePoiAsync(poiPlan, resGdcSuivant, point.Value.X, point.Value.Y);
                                poi = pos;
                            }
                            else
                            {
                                poi = null;
                            }

                            // Create and open the form.
                            reserveVM = new ReserveGdcEditionViewModel(resGdcSuivant, createService, true);
                            if (reserveVM is ReserveGdcEditionViewModel reserveGDCEditionVM)
                            {
                                reserveGDCEditionVM.InitCreationFields(poi);
                            }
                        }
                        else if (nextReserve is Reserve.OPR.ReserveOprModel resOprSuivant)
                        {
                            // OPR reserves take the point directly, even when it is null.
                            await resOprSuivant.SetPositionAsync(point, true);

                            // Create and open the form.
                            reserveVM = new Reserve.OPR.ReserveOprEditionViewModel(resOprSuivant, createService, true);
                        }

                        // Create the edition form.
                        var editForm = new ReserveFormPage(new ReserveFormViewModel(reserveVM, createService));

                        // Navigate to the edition form.
                        await AppViewModel.Instance.NavigateAsync(editForm);

                        IsLoading = false;
                    }
                }

            // The base reverse load runs only after every action has been applied to the lists.
            await base.ReverseLoadVMAsync(returnedData, ct);
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, System.Threading.CancellationToken ct = default)
        {
            IEnumerable<ReserveItemViewModel> reserves = null;

            // GetReservesAsync runs through Task.Run, off the calling context. It must not return
            // null, or the loop below throws.
            await Task.Run(new Func<Task>(async () =>
                reserves = await GetReservesAsync(ct)
            ));

            // Each reserve is loaded one after another, after the whole set is retrieved.
            foreach (var reserveVM in reserves)
                await reserveVM.LoadAsync();

            // A new list replaces the old one. The filters service still holds the previous list
            // until SetReserves is called below.
            AllReservesAvailable = new List<ReserveItemViewModel>(reserves);

            ReservesFiltersService.SetReserves(AllReservesAvailable);
        }

        /// <summary>
        /// Applies a search to a list of items.
        /// </summary>
        /// <param name="searchWord">Search input value.</param>
        public override async Task ApplySearch(string searchWord)
        {
            IsLoading = true;

            if (SortSearchViewModel != null)
            {
                await SortSearchViewModel.FilterSearch(searchWord);
            }
            ColumnsTemplate.SearchingWord = searchWord;

            IsLoading = false;
        }


        #endregion

        #region COLUMNS TEMPLATE

        /// <summary>
        /// Load the columns with the visible columns in the template and set the indexes
        /// </summary>
        protected void LoadColumns()
        {
            if (FiltersVM != null)
            {
                // Hideable columns are paired with indexed filters by position, so both must be in
                // the same order.
                var filtersIdx = FiltersVM.GetIndexedFilters();
                var visibleColumns = ColumnsTemplate.Columns.Where(column => column.CanBeHidden).ToList();

                // Align columns with filters
                foreach (var column in visibleColumns)
                {
                    var index = visibleColumns.IndexOf(column);
                    // Columns beyond the number of filters get no filter to sync. Example: with 5
                    // hideable columns and 3 filters, only the first 3 push their visibility.
                    if (index < filtersIdx.Count())
                        filtersIdx.ElementAt(index).IsVisible = column.IsVisible;
                    column.InitFilterIfNeeded();
                }
                // The state column is not hideable, so it is initialised on its own.
                ColumnsTemplate.StateColumnViewModel.InitFilterIfNeeded();
            }
        }

        /// <summary>
        /// Reset the list when a column is changed.
        /// If a filter are sets.
        /// </summary>
        protected void ResetListFromColumnChoiceNoFilter(string columnId)
        {
            // A filter is reset only when the changed column currently has one. The filter is
            // found by the column title.
            var column = SortSearchViewModel.Columns.FirstOrDefault(c => c.ColumnID == columnId && c.IsFiltered);
            if (column != null)
                FiltersVM.ResetFilter(column.Title);
        }

        /// <summary>
        /// Returns true if there is no saved columns template, or if this template is the default one
        /// </summary>
        protected bool IsDefaultColumnsSettings()
        {
            return _serializedColumnsTemplate == null || _serializedColumnsTemplate.IsDefault;
        }

        protected virtual bool CanColumnBeVisible(string columnId)
        {
            // Columns refused here are dropped when columns are built, not just hidden. Derived
            // lists can widen or narrow this.
            return columnId switch
            {
                "ModuleListId" =>
                    // Only on a GlobalReserveAccessService
                    (_reserveAccessService as GlobalReserveAccessService) != null,
                "RDVFixedId" =>
                    // Only on a GlobalReserveAccessService, a SubcontractorReserveAccessService or a ObvobexReserveAccessService
                    (
                        (_reserveAccessService as GlobalReserveAccessService) != null ||
                        (_reserveAccessService as SubcontractorReserveAccessService) != null ||
                        (_reserveAccessService as ObvobexReserveAccessService) != null
                    ),
                _ => true,
            };
        }

        /// <summary>
        /// Refresh the list of columns and create it if not loaded.
        ///  Pull it from form service or from saved columns setting.
        /// </summary>
        public async Task RefreshColumnsAsync()
        {
            List<ReservesListColumnViewModel> columns = ColumnsTemplate.Columns.ToList();
            var needToLoad = false;

            // If no columns.
            if (!ColumnsTemplate.Columns.Any())
            {
                // Get current form template from db
                var template = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();

                // Retrieve the columns.
                var fieldsList = new List<IField>(template.EnabledFields);

                // ModuleListId always comes first, before the form template fields.
                fieldsList.Insert(0, new CustomField() { Id = "ModuleListId", Label = default });

                fieldsList.Add(
                    new CustomField()
                    {
                        Id = "PlanListId",
                        Label = default
                    }
                );

                fieldsList.Add(new CustomField() { Id = "SubcontractorObservationId" });

                fieldsList.Add(
                    new CustomField()
                    {
                        Id = "RDVFixedId",
                        Label = default
                    }
                );

                fieldsList.Add(new CustomField() { Id = "IssuerId", Label = default });

                // Try to find enterprise field.
                var entrepriseField = fieldsList.FirstOrDefault(col => col.Id == "EntrepriseFieldId");
                // Add intervenant field right after enterprise field, or at the end if enterprise field is not present
                var intervenantField = new CustomField()
                {
                    Id = "NextContributorId",
                    Label = default,
                };
                // NextContributorId follows EntrepriseFieldId. Example: template fields [A,
                // EntrepriseFieldId, B] give ModuleListId, A, EntrepriseFieldId,
                // NextContributorId, B, PlanListId and the other added columns.
                if (entrepriseField != null)
                {
                    fieldsList.Insert(fieldsList.IndexOf(entrepriseField) + 1, intervenantField);
                }
                else
                {
                    fieldsList.Add(intervenantField);
                }
                fieldsList.Add(new CustomField() { Id = "CreationDateId" });
                fieldsList.Add(new CustomField() { Id = "CorrectionDateId" });
                fieldsList.Add(new CustomField() { Id = "ValidationDateId" });
                fieldsList.Add(new CustomField() { Id = "EditionDateId" });
                fieldsList.Add(new CustomField() { Id = "LastEditorId" });
                fieldsList.Add(new CustomField() { Id = "RemindersId" });

                // Get every fields of the form as columns.
                var enabledColumns = fieldsList
                    .Select(field => new ReservesListColumnViewModel(ColumnsTemplate, field, SortSearchViewModel.SortColumn, this, true))
                    .Where(rlcvm => CanColumnBeVisible(rlcvm.ColumnID))
                    .ToList();

                // Indexes are set after refused columns are dropped, so they run from 0 without
                // gaps. Example: if ModuleListId is dropped, the first template field gets index
                // 0.
                int columnCount = 0;
                foreach (var columnVM in enabledColumns)
                {
                    columnVM.Index = columnCount++;
                }


                // Set the columns into the template
                // to refresh width and order.
                ColumnsTemplate.LoadTempColumns(enabledColumns);

                // Update the columns to work
                columns = enabledColumns;

                needToLoad = true;
            }

            // Visibility has three sources, in order of priority: a saved non-default choice, then
            // the legacy fields when the form template is not the default one, then the current
            // template size.
            if (!IsDefaultColumnsSettings())
            {
                ColumnsTemplate.SetVisibleColumns(_serializedColumnsTemplate.SavedColumns);
            }
            else if (!await ReferentielHelper.Instance.ReserveFormTemplates.IsUsingDefaultTemplateAsync())
            {
                // Else, select the columns of the template
                // in legacy mode
                ColumnsTemplate.SetVisibleColumns(columns.Where(c => c.Field.IsEnabled && c.Field.IsLegacy()).Select(c => c.ColumnID));
            }
            else
            {
                // Or update columns with template
                ColumnsTemplate.UpdateColumnsWithTemplateSize(CurrentTemplateSize);
            }

            // refresh definitions
            ColumnsTemplate.UpdateColumnsDefinitions();

            // The freshly built columns are loaded only once. The filter visibility sync below
            // runs on every refresh.
            if (needToLoad)
            {
                ColumnsTemplate.LoadColumns(columns);

            }
            LoadColumns();

        }

        #endregion
    }

}
