/*
 * Drives a list page of audit elements under one parent zone of a site. LoadVMAsync fetches the
 * elements, loads each row and keeps them all in AllAuditElementsAvailable. It then builds the
 * columns, filters and search state, reusing whatever the switcher carried back from the alternate
 * view. Every change to filters, search text or edits returned from the detail page runs
 * GetFinalElementsWithFilters, which narrows the full list by filters and then by the confirmed
 * search word, and UpdateDisplayedElements swaps the result into SourceElements. Column visibility
 * is mirrored into each filter's visibility model and saved on unload, and the instance also
 * serves as the export context.
 */
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.FormTemplates.Audit;
using BatMobile.Services;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Utils;
using BatMobile.SDK.Controls.DataList;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Utils;
using BatMobile.Site.Audit.Elements.Edition;
using BatMobile.Site.Audit.Elements.ElementsList.Columns;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Plan;
using BatMobile.Site.Plan.Mesure;
using BatMobile.Site.Reserve.Forms;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Wording;
using Humanizer;
using MoreLinq;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.ElementsList
{
    /// <summary>
    /// Implements IAuditElementsExportContext so the export helper can read this list's parent
    /// zone, filters, sort column and displayed elements from it.
    /// </summary>
    public class AuditElementsListViewModel : PageSkeletonViewModelBase, IAuditElementsExportContext
    {
        /// <summary>
        /// Kept in a field so UnloadAsync can detach the same Handler that LoadFiltersAsync
        /// attached; it is only created there, so unloading relies on loading having run first.
        /// </summary>
        private WeakEventHandler<EventArgs> _filtersVMVisibilityChangedHandler;
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _displayedElementsCollectionChangedHandler;
        /// <summary>
        /// Raw flags; the public NoDataAvailable and NoSearchResult properties mask them to false
        /// while IsLoading is true.
        /// </summary>
        private bool _noDataAvailable;
        private bool _noSearchResult;

        protected readonly SiteModel _site;
        protected readonly AuditAccessService _auditAccessService;
        protected readonly AuditElementsListSwitcher _switcher;
        protected readonly AuditElementsListFiltersService _auditListFiltersService;
        protected AuditSerializedListColumns _auditSerializedListColumns;
        protected IList _displayedElements;
        /// <summary>
        /// Full, unfiltered set of rows, loaded once; every filter and search pass starts from it,
        /// and deletions returned from the detail page are also removed from it.
        /// </summary>
        protected List<AuditElementListItemViewModel> AllAuditElementsAvailable;
        protected FiltersDrawer _filtersDrawer;

        /// <summary>
        /// Static cache of measured plan sizes keyed by plan Id, shared by every instance of this
        /// class, so a size measured once is reused by later rows and later pages.
        /// </summary>
        public static Dictionary<string, Size> PlanSizes = new Dictionary<string, Size>();

        public AuditElementsListSwitcher AuditElementsListSwitcher => _switcher;

        /// <summary>
        /// Example: a switcher NavigationId of "zone12" gives "list-zone12".
        /// </summary>
        public override string NavigationId => $"list-{_switcher.NavigationId}";

        /// <summary>
        /// Falls back to the site name when the switcher has no parent or the parent has no label.
        /// </summary>
        public override string Title => _switcher.GetParent()?.Label ?? _site?.SiteInfos?.Name;

        public override string Subtitle => _auditAccessService.Module.GetName();

        public FiltersViewModel FiltersVM { get; set; }

        public ObservableCollectionExtended<DataListColumn> Columns { get; set; }

        public ObservableCollectionExtended<AuditElementListItemViewModel> SourceElements { get; set; }

        public IList DisplayedElements
        {
            get => _displayedElements;
            set
            {
                // Only a collection that is an ObservableCollectionExtended<object> gets the
                // change handler, so any other IList assigned here never updates the empty-state
                // flags.
                _displayedElements = value;
                if (DisplayedElements is ObservableCollectionExtended<object> observableCollection)
                {
                    observableCollection.CollectionChanged += _displayedElementsCollectionChangedHandler.Handler;
                }
                OnPropertyChanged(nameof(DisplayedElements));
            }
        }
        public override bool IsLoading
        {
            get => base.IsLoading;
            set
            {
                // NoDataAvailable and NoSearchResult both read IsLoading, so both are re-announced
                // whenever the loading state flips.
                base.IsLoading = value;
                OnPropertyChanged(nameof(NoDataAvailable));
                OnPropertyChanged(nameof(NoSearchResult));
            }
        }

        public bool NoDataAvailable
        {
            // Reports false while loading, so the empty state does not appear during a refresh.
            get => _noDataAvailable && !IsLoading;
            set
            {
                _noDataAvailable = value;
                OnPropertyChanged(nameof(NoDataAvailable));
                // ShowList is derived from both flags and has no setter of its own, so each flag
                // setter raises it.
                OnPropertyChanged(nameof(ShowList));
            }
        }

        public bool NoSearchResult
        {
            get => _noSearchResult && !IsLoading;
            set
            {
                _noSearchResult = value;
                OnPropertyChanged(nameof(NoSearchResult));
                OnPropertyChanged(nameof(ShowList));
            }
        }

        /// <summary>
        /// True when neither empty state applies, which includes the whole loading period because
        /// both flags read false then.
        /// </summary>
        public bool ShowList => !NoSearchResult && !NoDataAvailable;

        public bool CanAccessComposition
        {
            get => _canAccessComposition;
            set
            {
                _canAccessComposition = value;
                OnPropertyChanged(nameof(CanAccessComposition));
                // The composition command's CanExecute reads this property, so it is re-evaluated
                // here; the null check covers a call made before the command exists.
                OpenAuditFormTemplateCompositionCommand?.ChangeCanExecute();
            }
        }

        bool _canAccessComposition = false;

        #region Commands
        public MutexAsyncCommand SwitchToAltViewCommand { get; set; }

        public MutexAsyncCommand OpenFiltersCommand { get; set; }

        public MutexAsyncCommand OpenAuditFormTemplateCompositionCommand { get; set; }

        public MutexAsyncCommand ExportAuditReportCommand { get; set; }

        #endregion

        public AuditElementsListViewModel(SiteModel site, AuditAccessService accessService, AuditElementsListSwitcher switcher)
            : base(true)//pour éviter des soucis au niveau des singletons
        {
            _site = site;
            _auditAccessService = accessService;
            _switcher = switcher;
            _auditListFiltersService = new AuditElementsListFiltersService(_auditAccessService);
            // Created before anything assigns DisplayedElements, because that setter subscribes
            // this wrapper's Handler.
            _displayedElementsCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(DisplayedElements_CollectionChanged);
            SourceElements = new ObservableCollectionExtended<AuditElementListItemViewModel>();
            Columns = new ObservableCollectionExtended<DataListColumn>();
            AllAuditElementsAvailable = new List<AuditElementListItemViewModel>();
            SwitchToAltViewCommand = new MutexAsyncCommand(SwitchToAltViewAsync);
            OpenFiltersCommand = new MutexAsyncCommand(OpenFiltersAsync);
            // Can execute only while CanAccessComposition is true, which LoadVMAsync sets as its
            // last step from the user's permissions on the site.
            OpenAuditFormTemplateCompositionCommand = new MutexAsyncCommand(
                    _auditAccessService.OpenAuditFormTemplatesCompositionAsync,
                    () => CanAccessComposition);
            // Enabled according to ExportHelper.CanExportReport for the audit report, and both the
            // check and the export receive this instance as their context.
            ExportAuditReportCommand = new MutexAsyncCommand(
                async () => await ExportHelper.LaunchAuditElementsExportProcessAsync(this),
                () => ExportHelper.CanExportReport(Report.Audit, this));
        }

        #region Base methods

        /// <summary>
        /// Hands the current columns, filters and confirmed search word to the switcher and
        /// replaces its items with the current SourceElements, so the alternate view opens in the
        /// same state; LoadColumnsAsync, LoadFiltersAsync and LoadSearchAsync read that state back.
        /// </summary>
        private async Task SwitchToAltViewAsync()
        {
            AuditElementsListSwitcher.UpdateData(Columns, FiltersVM, SearchViewModel.ConfirmedSearchWord);
            AuditElementsListSwitcher.ListItemsVM.Clear();
            AuditElementsListSwitcher.ListItemsVM.AddRange(SourceElements);
            await AuditElementsListSwitcher.SwitchToAltViewAsync();
        }

        /// <summary>
        /// Clear then AddRange replaces the contents in place, so anything bound to SourceElements
        /// keeps the same collection instance.
        /// </summary>
        protected void UpdateDisplayedElements(IEnumerable<AuditElementListItemViewModel> elements)
        {
            SourceElements.Clear();
            SourceElements.AddRange(elements);
        }

        protected virtual void DisplayedElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateDataFlags();
        }

        /// <summary>
        /// Requires DisplayedElements to be set, since both flags read its Count.
        /// </summary>
        protected void UpdateDataFlags()
        {
            //la requête est censé retourner au moins le chantier
            NoSearchResult = SearchViewModel.IsSearching && !string.IsNullOrEmpty(SearchViewModel.SearchWord) && DisplayedElements.Count == 0;
            // Example: an active search for "abc" with zero rows gives NoSearchResult true and
            // NoDataAvailable false; zero rows with no search word gives the opposite.
            NoDataAvailable = !NoSearchResult && DisplayedElements.Count == 0;
        }

        /// <summary>
        /// Detaches both handlers and persists the column set; FiltersVM and its handler wrapper
        /// must already have been set by LoadFiltersAsync.
        /// </summary>
        protected override async Task UnloadAsync()
        {
            await base.UnloadAsync();

            if (DisplayedElements is ObservableCollectionExtended<object> observableCollection)
            {
                observableCollection.CollectionChanged -= _displayedElementsCollectionChangedHandler.Handler;
            }

            FiltersVM.VisibilityChanged -= _filtersVMVisibilityChangedHandler.Handler;

            // Saved only when a column set was loaded from storage or SaveColumsVisibility created
            // one.
            if (_auditSerializedListColumns != null)
            {
                await _auditSerializedListColumns.Save();
            }
        }

        /// <summary>
        /// Permet d'initaliser l'affichage et récupérer les données préalablement chargées
        /// </summary>
        /// <returns></returns>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            var template = await AuditFormTemplateAccessor.GetInitialAuditFormTemplateAsync();
            // Columns load before the saved column set is fetched; default visibility is applied
            // later, inside LoadFiltersAsync, once both exist.
            await LoadColumnsAsync();
            _auditSerializedListColumns = await LazySerialization.GetAsync<AuditSerializedListColumns>(AuditSerializedListColumns.ID);

            // GetElementsAsync returns a materialized list, so the repeated enumerations below
            // reuse the same row instances that were loaded.
            IEnumerable<AuditElementListItemViewModel> elements = await GetElementsAsync(ct);

            //charger l'état de chaque ligne
            await Task.Run(async () => await elements.ForEachAsync(async (eltVM) =>
            {
                // Each row's state is loaded on a thread-pool task before any row is added to a
                // bound collection.
                await eltVM.LoadVMAsync();
            }));


            //je ne sors que la liste une seule fois ici, car les masques sont utilisés pour faire les différents tri
            AllAuditElementsAvailable = new List<AuditElementListItemViewModel>(elements);

            //initialisé en dernier pour limiter les notifs (et les appels aux filtres)
            SourceElements.AddRange(elements.OrderBy(x => x.Model.Number).ToList());

            // Filters must exist before searching and filtering, because
            // GetFinalElementsWithFilters reads FiltersVM.Filters.
            await LoadFiltersAsync();

            await LoadSearchAsync();

            // Replaces the SourceElements contents just added with the filtered and searched
            // result.
            await RefreshElementsWithFiltersAsync();

            // The filters service only receives the full row list after this first filtering pass.
            _auditListFiltersService.SetAuditElements(AllAuditElementsAvailable);

            // Set last; until then the composition command cannot execute.
            CanAccessComposition = await PermissionsController.CanAccessAuditCompositionAsync(await _auditAccessService.GetSiteAsync());
        }

        #region Filtres

        /// <summary>
        /// Reuses the switcher's filters only when they are actively filtering; otherwise it builds
        /// fresh filters, a path that also applies default column visibility, which the reuse path
        /// does not.
        /// </summary>
        protected async Task LoadFiltersAsync()
        {
            if (_switcher?.Filters != null && _switcher.Filters.IsFiltering)
            {
                FiltersVM = _switcher.Filters;
                InitFiltersDrawer();
            }
            else
            {
                await InitNewFiltersAsync();
            }
            // Created after FiltersVM has been chosen, so UnloadAsync detaches from the same
            // instance this subscribes to.
            _filtersVMVisibilityChangedHandler = new WeakEventHandler<EventArgs>(FiltersVisibilityHandler_VisibilityChanged);
            FiltersVM.VisibilityChanged += _filtersVMVisibilityChangedHandler.Handler;
        }

        protected async Task LoadSearchAsync()
        {
            // Restores the search word carried back by the switcher from the alternate view.
            if (_switcher.IsSearching)
            {
                SearchViewModel.InitSearchWord(_switcher.SearchingWord);
            }
        }

        /// <summary>
        /// Applies the edits returned from the detail page without reloading the whole list.
        /// </summary>
        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default)
        {
            //mise à jour des éléments concernés par les actions effectuées sur l'écran AuditElementDetailPage
            if (returnedData is DocumentActionParameter<AuditElementBase> docActParam)
            {
                foreach (DocumentActionItem<AuditElementBase> docAct in docActParam.DocumentActions)
                {
                    if (docAct.Action.HasFlag(DocumentAction.Cancelled))
                    {
                        //l'utilisateur est revenu en arrière, dont il ne faut pas prendre en compte cet élément
                        continue;
                    }

                    // Actions without an Id change nothing, but still trigger the filter refresh
                    // at the end of the loop.
                    if (!string.IsNullOrEmpty(docAct.Id))
                    {
                        // Deleted is tested before Modified, so an action flagged with both is
                        // treated as a deletion.
                        if (docAct.Action.HasFlag(DocumentAction.Deleted))
                        {
                            // The lookup runs on SourceElements, so only a row that is currently
                            // shown is found and removed from both lists.
                            AuditElementListItemViewModel element = SourceElements.FirstOrDefault(i => i.Model.Id == docAct.Id);

                            if (element != null)
                            {
                                AllAuditElementsAvailable.Remove(element);
                                SourceElements.Remove(element);
                            }
                        }
                        else if (docAct.Action.HasFlag(DocumentAction.Modified))
                        {
                            AuditElementListItemViewModel reserve = SourceElements.FirstOrDefault(i => i.Model.Id == docAct.Id);

                            if (reserve != null)
                            {
                                // Refreshes the row's data in place, then runs only this row
                                // through filters and search to decide whether it stays visible.
                                await reserve.RefreshAsync();

                                IEnumerable<AuditElementListItemViewModel> filteredReserves =
                                    await GetFinalElementsWithFilters(
                                        new List<AuditElementListItemViewModel>
                                        {
                                            reserve
                                        });

                                //tester si l'élément modifié doit toujours être affiché
                                if (!filteredReserves.Any())
                                {
                                    // Removed from the view only; the row stays in
                                    // AllAuditElementsAvailable, so a later filter change can show
                                    // it again.
                                    SourceElements.Remove(reserve);
                                }
                            }
                        }
                    }

                    //DocAct traité
                    FiltersVM.RefreshLoading();
                }
            }
        }

        /// <summary>
        /// Retourne la liste des éléments à afficher
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        protected async Task<IEnumerable<AuditElementListItemViewModel>> GetElementsAsync(CancellationToken token = default)
        {
            // Fetches the parent's elements and wraps each model in a new row view model; the rows
            // themselves are loaded later, in LoadVMAsync.
            IEnumerable<AuditElementBase> elements = await _auditAccessService.GetElementsAsync(_switcher.GetParent(), token);

            // ToList performs the wrapping once, so callers that enumerate the result several
            // times share the same instances.
            return elements.Select(ae => new AuditElementListItemViewModel(ae)).ToList();
        }

        /// <summary>
        /// Retourne la liste des Fitres à appliquer
        /// </summary>
        /// <returns></returns>
        protected IEnumerable<FilterViewModelBase> GetFilters() => FiltersVM.Filters;

        /// <summary>
        /// Trouve et récupère l'Id de la colonne déclencheur du tri dans le tableau si celui-ci existe
        /// </summary>
        /// <returns></returns>
        protected string GetSortedColumnId() => Columns.FirstOrDefault(c => c.SortState != DataListColumnSortState.None)?.Id;

        #endregion    

        #endregion Base methods

        #region Export

        /// <summary>
        /// Passes the parent zone Id, or null when the parent is the site's root zone, and passes
        /// GetFilters and GetSortedColumnId as delegates, so the context reads filters and sort
        /// state when it runs rather than now.
        /// </summary>
        public ExportContextBase GetExportContext(Report report) 
            => new FilteredAuditElementsExportContext(_auditAccessService, _site,
                                                      _switcher.GetParent().Id != _site.RootZoneId ? _switcher.GetParent().Id : null,
                                                      GetFilters,
                                                      GetSortedColumnId);

        /// <summary>
        /// Exports exactly the rows currently displayed, in display order; the cast requires every
        /// displayed item to be an AuditElementItemViewModel.
        /// </summary>
        public async Task<IEnumerable<AuditElementBase>> GetAuditElementsAsync()
            => DisplayedElements.Cast<AuditElementItemViewModel>().Select(aeivm => aeivm.Model).ToList();

        #endregion Export

        #region Columns

        /// <summary>
        /// Resolves a plan's size in three steps: stored dimensions when both are finite and
        /// non-zero, then the static cache, then measuring the plan document and caching the
        /// result. Example: width 800 with height NaN skips the first step. Size.Zero signals
        /// failure, such as a null plan or no stream.
        /// </summary>
        private async Task<Size> GetPlanSizeAsync(PlanModel plan)
        {
            if (plan != null)
            {
                // soit le plan a des tailles calculées :
                if ((!double.IsNaN(plan.ReservesPlan.PlanWidth)  && !double.IsNaN(plan.ReservesPlan.PlanHeight)) &&
                    (plan.ReservesPlan.PlanWidth != 0 && plan.ReservesPlan.PlanHeight != 0))
                {
                    return new Size(plan.ReservesPlan.PlanWidth, plan.ReservesPlan.PlanHeight);
                }
                // soit on l'a déjà calculé pour ce plan et on le trouve dans le cache
                else if (PlanSizes.TryGetValue(plan.Id, out var planSize))
                {
                    return planSize;
                }
                // soit on calcule la taille:
                else
                {
                    // The stream is disposed after measuring; when it is null nothing is cached,
                    // so the next call tries again.
                    using (var planSource = await PlanHelper.GetPlanStreamAsync(plan))
                    {
                        if (planSource != null)
                        {
                            var size = await DocumentHelper.GetDocumentSizeFromStreamAsync(planSource);
                            // On met en cache ce plan pour que la performance ne plante pas en cas de scroll dans la liste
                            PlanSizes[plan.Id] = size;
                            return size;
                        }
                    }
                }
            }

            // Si on a échoué à calculer la taille, on renvoie une size impossible pour dire que le calcul té échoué
            return Size.Zero;
        }

        /// <summary>
        /// Reuses the switcher's column instances when it has any, pointing each
        /// AuditDataListColumn back at this view model; otherwise it builds the status column, then
        /// the defaults, then a trailing command column.
        /// </summary>
        protected async Task LoadColumnsAsync()
        {
            if (_switcher?.ColumnsInfos?.Columns != null)
            {
                Columns.Clear();
                Columns.AddRange(_switcher.ColumnsInfos.Columns);

                foreach (var auditDataListColumn in Columns.OfType<AuditDataListColumn>())
                {
                    auditDataListColumn.AuditElementsListViewModel = this;
                }
            }
            else
            {
                var cols = new List<DataListColumn>();

                cols.Add(new AuditColorStatusDataListColumn(this));

                var defaultColumns = await GetDefaultDataListColumns();
                cols.AddRange(defaultColumns);

                // The last column is a command cell 20 units wide that opens the row's form in
                // edition mode, passing all displayed rows along with it; the cast assumes every
                // row is an AuditElementItemViewModel.
                cols.Add(new CommandDataListColumn(
                    async (dlc, evm) => 
                    await (evm as AuditElementItemViewModel).Model.OpenElementFormAsync(_auditAccessService, DisplayedElements.Cast<AuditElementItemViewModel>(), FormAction.Edition),
                    "\uF054", new ColumnDefinition { Width = new GridLength(20) }));

                // Clear and AddRange run only after the list is fully built, so Columns is
                // replaced in one step.
                Columns.Clear();
                Columns.AddRange(cols);
            }
        }

        /// <summary>
        /// Builds the fixed columns, a computed measure column, then six columns labelled from the
        /// initial template's fields; First throws if the template lacks any of those field Ids.
        /// </summary>
        protected async Task<IEnumerable<DataListColumn>> GetDefaultDataListColumns()
        {
            AuditFormTemplate defaultTemplate = await AuditFormTemplateAccessor.GetInitialAuditFormTemplateAsync();

            var cols = new List<DataListColumn>
            {
                new AuditDataListColumn("AuditListColumn_Number", Wording.Skeleton.numberUppercase, this,
                    new ColumnDefinition { Width = new GridLength(35) }),
                new AuditDataListColumn("AuditListColumn_State", Wording.Audit.statusTitle, this),
                new AuditDataListColumn("AuditListColumn_AuditForm", Wording.Audit.formTitle, this),
                new AuditDataListColumn("AuditListColumn_Type", Wording.Audit.type, this),
                new AuditDataListColumn("AuditListColumn_Plan", Wording.Business.planTitle, this),
                new AuditDataListColumn("AuditListColumn_Group", Wording.Audit.group, this)
            };

            // Computes the text for each row: a length for meter elements and an area for surface
            // elements. It gives notApplicable when the plan has no positive scale or no size, and
            // an empty string for other element types or a missing plan.
            var colMeasure = new AuditTaskDataListColumn(
                "AuditListColumn_Measure",
                Wording.Audit.measure,
                new ColumnDefinition() { Width = GridLength.Star },
                async context =>
                {
                    if (context is AuditElementListItemViewModel aelivm)
                    {
                        string measure = string.Empty;
                        double measureDouble = double.NaN;
                        if (aelivm.Model is MeterAuditElement || aelivm.Model is SurfaceAuditElement)
                        {
                            var plan = await aelivm.Model.GetParentPlanAsync();
                            if (plan != null)
                            {
                                // Si à priori on ne peut pas calculer, je selectionne la valeur correspondante
                                // Mais on pourrait retourner un message d'erreur à la place de cette valeur
                                if (plan.ActualPlanScale <= 0)
                                {
                                    measure = Wording.Audit.notApplicable;
                                }
                                else
                                {
                                    // Pour un plan, on a deux void too to compute :
                                    // la taille et la matrice de transformation
                                    var planSize = await GetPlanSizeAsync(plan);
                                    // The measurement case below is guarded by planSize !=
                                    // Size.Zero, so notApplicable remains the result here.
                                    if (planSize == Size.Zero)
                                    {
                                        measure = Wording.Audit.notApplicable;
                                    }

                                    // Each point is mapped through the plan's transformation
                                    // matrix, or through identity when ReservesPlan is null,
                                    // before being converted with the plan size.
                                    var planMatrix = plan.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();

                                    switch (aelivm.Model)
                                    {
                                        case MeterAuditElement mae when planSize != Size.Zero:
                                            var points = mae.Points.Select(pt => pt.TransformedPosition(planMatrix).Item1).ToList();

                                            // The surface branch is reached only when the model
                                            // also matched MeterAuditElement in the outer case;
                                            // any other model there falls to the distance
                                            // computation.
                                            switch (aelivm.Model)
                                            {
                                                case SurfaceAuditElement sae:
                                                    measureDouble = points.ToAbsolut(planSize).MeasuringSurface(plan.ActualPlanScale);
                                                    // The 0.## format keeps up to two decimals, so
                                                    // 12.3456 prints as 12.35 and 12 prints as 12, each
                                                    // followed by the unit symbol.
                                                    measure = $"{measureDouble:0.##} {MeasureUnit.SquareMeter.GetSymbol()}";
                                                    break;
                                                default:
                                                    //MeterAuditElement
                                                    measureDouble = points.ToAbsolut(planSize).ToList().MeasureDistance(plan.ActualPlanScale);
                                                    measure = $"{measureDouble:0.##} {MeasureUnit.Meter.GetSymbol()}";
                                                    break;
                                            }
                                            break;                                           
                                    }
                                }
                            }    
                        }

                        // The text is also stored in the row's ValuesToString under this column's
                        // Id, so readers of that dictionary see the computed measure.
                        aelivm.ValuesToString["AuditListColumn_Measure"] = measure;
                        return measure;
                    }
                    else
                        throw new Exception("Bizarre tout ça...");
                });

            // Sorting is disabled for this computed column, and the column is given the switcher
            // directly.
            colMeasure.CanSort = false;
            colMeasure.Switcher = _switcher;

            cols.Add(colMeasure);

            // These column Ids equal the template field Ids, and filters and saved visibility are
            // matched to columns by that same Id.
            cols.Add(new AuditDataListColumn("IntituleFieldId",
                                             defaultTemplate.Fields.First(f => f.Id == "IntituleFieldId")
                                                           .GetHelper().GetLabel(),
                                             this));
            cols.Add(new AuditDataListColumn("LotFieldId",
                                             defaultTemplate.Fields.First(f => f.Id == "LotFieldId").GetHelper().GetLabel(),
                                             this));
            cols.Add(new AuditDataListColumn("EntrepriseFieldId",
                                             defaultTemplate.Fields.First(f => f.Id == "EntrepriseFieldId")
                                                           .GetHelper().GetLabel(),
                                             this));
            cols.Add(new AuditDataListColumn("ObservationFieldId",
                                             defaultTemplate.Fields.First(f => f.Id == "ObservationFieldId")
                                                           .GetHelper().GetLabel(),
                                             this));
            cols.Add(new AuditDataListColumn("LocalisationFieldId",
                                             defaultTemplate.Fields.First(f => f.Id == "LocalisationFieldId")
                                                           .GetHelper().GetLabel(),
                                             this));
            cols.Add(new AuditDataListColumn("EtapeFieldId",
                                             defaultTemplate.Fields.First(f => f.Id == "EtapeFieldId")
                                                           .GetHelper().GetLabel(),
                                             this));
            cols.Add(new AuditDataListColumn("AuditListColumn_CreationDate", Wording.Audit.creationDate, this));
            cols.Add(new AuditDataListColumn("AuditListColumn_IssuerName", Wording.Business.issuer, this));

            return cols;
        }

        /// <summary>
        /// Highlights each audit column whose Id has a filter with ClickSelected set; columns
        /// without a matching filter keep their current background.
        /// </summary>
        protected void RefreshColumnsBackgroundColor()
        {
            foreach (var column in Columns.OfType<AuditDataListColumn>())
            {
                var filterViewModel = FiltersVM.Filters.FirstOrDefault(f => string.Equals(f.FilterId, column.Id));
                if (filterViewModel != null)
                {
                    column.SetBackground(filterViewModel.ClickSelected);
                }
            }
        }


        /// <summary>
        /// Pushes the search word to every column, visible or not.
        /// </summary>
        protected void RefreshColumnsSearchingWord(string searchingWord)
        {
            Columns.ForEach(column => column.SearchingWord = searchingWord);
        }


        /// <summary>
        /// Visibility comes from the saved column set when one exists, otherwise from a default
        /// list. Each column is then shown if it is listed or cannot be hidden, and any filter with
        /// the same Id takes the same visibility.
        /// </summary>
        protected async Task LoadDefaultColumnsVisibilityAsync()
        {
            List<string> listToShow = new List<string>(); ;

            if (_auditSerializedListColumns != null)
            {
                listToShow.AddRange(_auditSerializedListColumns.SavedColumns);
            }
            else
            {
                listToShow = new List<string>
                {
                    "AuditListColumn_Number",
                    "AuditListColumn_State",
                    "AuditListColumn_AuditForm",
                    //colonnes du template par défaut
                    "IntituleFieldId",
                    "LotFieldId",
                    "EntrepriseFieldId",
                    "AuditListColumn_CreationDate"
                };
                var templates = await AuditFormTemplateAccessor.GetAuditFormTemplatesAsync(_auditAccessService.SiteId, _auditAccessService.Module.Id);
                // Example: two or more templates for this site and module remove EntrepriseFieldId
                // from the defaults, leaving six columns.
                if (templates.Count() > 1)
                {
                    //la colonne entreprise est une colonne spécifique au modèle de formulaire n°9 qui car ce template contien un champ entreprise
                    listToShow.Remove("EntrepriseFieldId");
                }
            }

            // Nothing changes when FiltersVM is null; InitNewFiltersAsync sets FiltersVM before it
            // calls this method.
            if (FiltersVM != null)//reservesSettings inutils depuis l'existance des filters
            {
                foreach (DataListColumn column in Columns)
                {
                    // A column whose CanBeHidden is false is always shown, even when its Id is
                    // absent from the list.
                    column.IsVisible = listToShow.Contains(column.Id) || !column.CanBeHidden;

                    if (FiltersVM.Filters.Any(filter => string.Equals(filter.FilterId, column.Id)))
                    {
                        var filtreVisible =
                            FiltersVM.Filters.First(filter => string.Equals(filter.FilterId, column.Id))
                                .FilterVisibilityViewModel;
                        filtreVisible.IsVisible = column.IsVisible;
                    }
                }
            }
        }

        /// <summary>
        /// Records the Ids of the visible columns; UnloadAsync later calls Save on this set.
        /// </summary>
        protected void SaveColumsVisibility()
        {
            if (_auditSerializedListColumns == null)
            {
                _auditSerializedListColumns = new AuditSerializedListColumns();
            }
            _auditSerializedListColumns.SetColumns(Columns.Where(c => c.IsVisible).Select(c => c.Id).ToList());
        }

        #endregion Columns

        #region Filtres


        /// <summary>
        /// Refreshes only when the filters report a change, then clears that flag, so opening and
        /// closing the drawer without edits does nothing.
        /// </summary>
        private async void FiltersDrawer_OnDrawerClosed(object sender, EventArgs e)
        {
            if (FiltersVM.HasChanged)
            {
                await RefreshElementsWithFiltersAsync();
                FiltersVM.ResetHasChanged();
            }
        }

        /// <summary>
        /// Quand le visibilityChanged est détecté sur FiltersVM, il est traité ici
        /// </summary>
        private void FiltersVisibilityHandler_VisibilityChanged(object sender, EventArgs e)
        {
            // Only column-visibility senders are handled; First throws when no column has the
            // filter's Id. Each toggle is recorded in the column set immediately.
            if (sender is FilterColumnVisibilityViewModel filterVisibility)
            {
                var col = Columns.First(c => string.Equals(c.Id, filterVisibility.FilterId));
                col.IsVisible = filterVisibility.IsVisible;
                SaveColumsVisibility();
            }
        }


        /// <summary>
        /// Shows the drawer created by InitFiltersDrawer, which stays null until LoadFiltersAsync
        /// has run.
        /// </summary>
        protected async Task OpenFiltersAsync()
        {
            await DisplayPopupService.Instance.PushPopupAsync(_filtersDrawer);
        }

        /// <summary>
        /// Subscribes to the drawer's close event, so filter edits are applied when the drawer is
        /// dismissed.
        /// </summary>
        protected void InitFiltersDrawer()
        {
            _filtersDrawer = new FiltersDrawer(FiltersVM);
            _filtersDrawer.OnDrawerClosed += FiltersDrawer_OnDrawerClosed;
        }


        /// <summary>
        /// Filters must exist before LoadDefaultColumnsVisibilityAsync runs, because it copies each
        /// column's visibility into the matching filter's visibility model.
        /// </summary>
        protected async Task InitNewFiltersAsync()
        {
            FiltersVM = new FiltersViewModel();
            FiltersVM.LoadVM(await _auditListFiltersService.GetFilterItemsAsync());

            await LoadDefaultColumnsVisibilityAsync();

            InitFiltersDrawer();
        }

        /// <summary>
        /// Filters on the clicked cell's text value, reapplies all filters, then marks that
        /// column's header with whether it is now filtered; IsLoading masks the empty-state flags
        /// meanwhile.
        /// </summary>
        public async Task FilterColumn(DataListColumn column, object element)
        {
            if (element is AuditElementItemViewModel auditElement)
            {
                IsLoading = true;
                string valueToFilter = column.GetValueToString(auditElement);

                //ajout des filtres
                bool isColumnFiltered = await FiltersVM.FilterColumn(column.Id, valueToFilter);

                //application des filtres
                await RefreshElementsWithFiltersAsync();

                //modification visuelle du bouton filtres de colonne
                Columns.OfType<AuditDataListColumn>().FirstOrDefault(c => string.Equals(c.Id, column.Id))?.SetBackground(isColumnFiltered);
                IsLoading = false;
            }
        }

        /// <summary>
        /// Called after loading and after the drawer closes; it replaces SourceElements and updates
        /// the column highlights to match the new filter state.
        /// </summary>
        public async Task RefreshElementsWithFiltersAsync()
        {
            //filtre la liste des éléments d'audit à afficher
            UpdateDisplayedElements(await GetFinalElementsWithFilters());

            //refresh filtres colonnes
            RefreshColumnsBackgroundColor();
        }

        /// <summary>
        /// Unlike a filter refresh, search leaves the column backgrounds alone and passes the word
        /// to every column.
        /// </summary>
        public override async Task ApplySearch(string searchWord)
        {
            UpdateDisplayedElements(await GetFinalElementsWithFilters());
            RefreshColumnsSearchingWord(searchWord);
        }

        /// <summary>
        /// Applies the filters first, to the given rows or to all rows when source is null, then
        /// the confirmed search word with only the visible columns. Example: ReverseLoadVMAsync
        /// passes a one-row list to test a single edited row.
        /// </summary>
        public async Task<IEnumerable<AuditElementListItemViewModel>> GetFinalElementsWithFilters(IEnumerable<AuditElementListItemViewModel> source = null)
        {
            IEnumerable<AuditElementItemViewModel> elementsToKeepVM = await _auditListFiltersService.ApplyFiltersToAuditElementsAsync(source ?? AllAuditElementsAvailable, FiltersVM.Filters);
            IEnumerable<AuditElementItemViewModel> elementsToKeepAndMaybeCheckedVM = await AuditElementsListSearchService.FilterListWithSearchWordAsync(elementsToKeepVM, SearchViewModel.ConfirmedSearchWord, Columns.Where(col => col.IsVisible).ToList());

            return elementsToKeepAndMaybeCheckedVM.Cast<AuditElementListItemViewModel>().ToList();
        }

        #endregion Filtres
    }
}
