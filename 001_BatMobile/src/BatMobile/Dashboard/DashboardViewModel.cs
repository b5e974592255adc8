/*
 * Drives the defect dashboard: a pie chart of counts per state with a total, a late-defect count,
 * and a filter panel. It also shows bar charts by organisation and trade, plus one by bien for a
 * single site or by site for several. LoadVMAsync resets the accessor filters and records the
 * sites on which each defect module is enabled. It then pushes those rights and the module filters
 * to DashboardAccessor before starting every chart load. Later changes (a slice tap, a column tap,
 * closing the filter panel, returning from another page) go through UpdateFilters. It writes the
 * current filter strings into DashboardAccessor before the charts are refreshed.
 */
using BatMobile.Database.Accessors;
using BatMobile.Modules;
using BatMobile.Referentiel;
using BatMobile.Site;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Wording;
using OxyPlot;
using OxyPlot.Series;
using PCLStorage;
using SolbeRia.Forms.Core.Forms;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Dashboard
{
    public class DashboardViewModel : PageSkeletonViewModelBase
    {
        #region Fields

        /// <summary>
        /// Decides which optional chart exists; Count() is called on every ShowBiensChart or
        /// ShowSitesChart read.
        /// </summary>
        private readonly IEnumerable<SiteModel> _sites;
        /// <summary>
        /// Site ids per defect module, filled in LoadVMAsync; only the three modules added in the
        /// constructor have a list.
        /// </summary>
        private readonly Dictionary<ApplicationModule, List<string>> _modulesRightsDict;
        private WeakEventHandler<OxyTouchEventArgs> _pieSeriesTouchStartedHandler;
        private PieSeries _pieSeries;

        private bool _isRepartitionChartLoading;
        public bool IsRepartitionChartLoading
        {
            get
            {
                return _isRepartitionChartLoading;
            }
            set
            {
                _isRepartitionChartLoading = value;
                OnPropertyChanged(nameof(IsRepartitionChartLoading));
            }
        }

        private int _lateCount;
        private int _totalCount;

        private bool _isDateButoirEnabled;
        public bool IsDateButoirEnabled
        {
            get
            {
                return _isDateButoirEnabled;
            }
            set
            {
                _isDateButoirEnabled = value;
                OnPropertyChanged(nameof(IsDateButoirEnabled));
            }
        }

        public int TotalCount
        {
            get
            {
                return this._totalCount;
            }
            set
            {
                this._totalCount = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(TotalCountString));
            }
        }

        /// <summary>
        /// Business.totalCountString is a format string whose placeholder receives TotalCount, and
        /// the TotalCount setter also raises the change for this text.
        /// </summary>
        public string TotalCountString => string.Format(Business.totalCountString, TotalCount);

        public int LateCount
        {
            get
            {
                return this._lateCount;
            }
            set
            {
                this._lateCount = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LateCountString));
            }
        }

        public string LateCountString => string.Format(Business.lateCountString, LateCount);

        public PlotModel PieChartRepartition { get; set; }
        /// <summary>
        /// This same list instance is the pie series ItemsSource, so LoadRepartitionChart clears
        /// and refills it in place instead of replacing it.
        /// </summary>
        public List<PieItem<double>> PieItemList { get; set; }
        /// <summary>
        /// The selected slice, compared by reference in the touch handler; null means the pie
        /// applies no state filter.
        /// </summary>
        public PieItem<double> SelectedState { get; set; }

        public override string NavigationId => "Dashboard";

        public List<CategorizedItem> OrganisationsItems { get; set; }
        public List<CategorizedItem> FilteredOrganisationsItems { get; set; }

        public List<CategorizedItem> TradesItems { get; set; }
        public List<CategorizedItem> FilteredTradesItems { get; set; }

        public List<CategorizedItem> BiensItems { get; set; }
        public List<CategorizedItem> FilteredBiensItems { get; set; }

        public List<CategorizedItem> SitesItems { get; set; }
        public List<CategorizedItem> FilteredSitesItems { get; set; }

        public BarChartViewModel OrganisationsChartVM { get; set; }
        public BarChartViewModel TradesChartVM { get; set; }
        public BarChartViewModel BiensChartVM { get; set; }
        public BarChartViewModel SitesChartVM { get; set; }
        public DashboardFiltersViewModel FiltersVM { get; set; }

        public MutexAsyncCommand OpenLateDefectsListCommand { get; set; }

        public Command<CategorizedItem> SelectOrganisationColumnCommand { get; set; }
        public Command<CategorizedItem> SelectTradeColumnCommand { get; set; }
        public Command<CategorizedItem> SelectBienColumnCommand { get; set; }
        public Command<CategorizedItem> SelectSiteColumnCommand { get; set; }

        /// <summary>
        /// Exactly one site shows the bien chart, more than one shows the site chart, and zero
        /// sites show neither. The matching chart VM and lists exist only if the flag held at
        /// construction.
        /// </summary>
        public bool ShowBiensChart => _sites.Count() == 1;

        public bool ShowSitesChart => _sites.Count() > 1;

        private int _filtersCounter;

        public bool ShowFiltersCounter => FiltersCounter > 0;

        /// <summary>
        /// Set from FiltersVM.ActiveFiltersCount in UpdateFilters. The setter also notifies
        /// ShowFiltersCounter, which is true only above zero.
        /// </summary>
        public int FiltersCounter
        {
            get
            {
                return _filtersCounter;
            }

            set
            {
                _filtersCounter = value;
                OnPropertyChanged(nameof(FiltersCounter));
                OnPropertyChanged(nameof(ShowFiltersCounter));
            }
        }

        protected ModuleContext _moduleContext;

        #endregion Fields

        #region Initialization

        public DashboardViewModel(IEnumerable<SiteModel> sites, ModuleContext moduleContext) : base(true)
        {
            _moduleContext = moduleContext;
            _sites = sites;
            _modulesRightsDict = new Dictionary<ApplicationModule, List<string>>
            {
                [ApplicationModule.OPR] = new List<string>(),
                [ApplicationModule.GDC] = new List<string>(),
                [ApplicationModule.OBVOBEX] = new List<string>()
            };
            IsDateButoirEnabled = true;
            TotalCount = 0;
            LateCount = 0;
            OrganisationsItems = new List<CategorizedItem>();
            FilteredOrganisationsItems = new List<CategorizedItem>();
            OrganisationsChartVM = new BarChartViewModel(null, true)
            {
                GetData = async () => await DashboardAccessor.GetCountsByOrganisation()
            };
            TradesItems = new List<CategorizedItem>();
            FilteredTradesItems = new List<CategorizedItem>();
            TradesChartVM = new BarChartViewModel(null, true)
            {
                GetData = async () => await DashboardAccessor.GetCountsByTrade()
            };
            // The biens and sites members stay null unless their flag holds, which is why each
            // later use is guarded by the same flag.
            if (ShowBiensChart)
            {
                BiensItems = new List<CategorizedItem>();
                FilteredBiensItems = new List<CategorizedItem>();
                // Only the bien chart receives a first argument, Business.horsBien.
                // SelectBienColumnCommand uses the same text for a column without a label.
                BiensChartVM = new BarChartViewModel(Business.horsBien, true)
                {
                    GetData = async () => await DashboardAccessor.GetCountsByBien()
                };
            }
            if (ShowSitesChart)
            {
                SitesItems = new List<CategorizedItem>();
                FilteredSitesItems = new List<CategorizedItem>();
                SitesChartVM = new BarChartViewModel(null, true)
                {
                    GetData = async () => await DashboardAccessor.GetCountsBySite()
                };
            }
            PieItemList = new List<PieItem<double>>();
            PieChartRepartition = new PlotModel
            {
                TitleFontSize = 0,
                Padding = new OxyThickness(20)
            };
            // Slices start at -90 degrees and span the full circle, inside labels are blank and an
            // exploded slice is pulled out by 0.15. ValueField, IsExplodedField and ColorField
            // read Value, IsExploded and Fill from each PieItem.
            _pieSeries = new PieSeries
            {
                StrokeThickness = 1.0,
                InsideLabelPosition = 0.8,
                AngleSpan = 360,
                StartAngle = -90,
                InsideLabelFormat = "",
                OutsideLabelFormat = "{0}",
                FontSize = 18,
                ExplodedDistance = 0.15,
                ItemsSource = PieItemList,
                ValueField = "Value",
                LabelField = "Label",
                IsExplodedField = "IsExploded",
                ColorField = "Fill",
            };
            _pieSeriesTouchStartedHandler = new WeakEventHandler<OxyTouchEventArgs>(PieSeries_TouchStarted);
            _pieSeries.TouchStarted += _pieSeriesTouchStartedHandler.Handler;
            PieChartRepartition.Series.Add(_pieSeries);
            FiltersVM = new DashboardFiltersViewModel(_sites);
            OpenLateDefectsListCommand = new MutexAsyncCommand(OpenLateDefectsList);
            
            // Organisation columns are matched by Id against filter values. Trade, bien and site
            // columns are matched by label, with a fallback label for columns whose label is null.
            SelectOrganisationColumnCommand = new Command<CategorizedItem>(item => SelectColumnByValue(OrganisationsChartVM, item, FiltersVM.OrganisationsFilter));
            SelectTradeColumnCommand = new Command<CategorizedItem>(item => SelectColumnByLabel(TradesChartVM, item, FiltersVM.TradesFilter, Business.noValue));
            SelectBienColumnCommand = new Command<CategorizedItem>(item => SelectColumnByLabel(BiensChartVM, item, FiltersVM.BiensFilter, Business.horsBien));
            SelectSiteColumnCommand = new Command<CategorizedItem>(item => SelectColumnByLabel(SitesChartVM, item, FiltersVM.SitesFilter, Business.noValue));
        }

        #endregion Initialization

        #region Event Handling

        private void SelectColumnByValue(BarChartViewModel chart, CategorizedItem column, DashboardStringFilterViewModel filter)
        {
            // With no column selected, this column is selected and the filter narrowed to its Id.
            // Tapping the selected column again (same label) clears it and re-selects all values
            // through FiltersVM. Tapping another column while one is selected leaves the selection
            // as is, but the charts still refresh.
            if (chart.SelectedColumn == null)
            {
                chart.SelectedColumn = column;
                FiltersVM.SelectUniqueValue(filter, column?.Id);
            }
            else if (column.Label == chart.SelectedColumn.Label)
            {
                chart.SelectedColumn = null;
                FiltersVM.SelectAllValues(filter);
            }
            RefreshCharts();
        }

        private void SelectColumnByLabel(BarChartViewModel chart, CategorizedItem column, DashboardStringFilterViewModel filter, string nullLabel)
        {
            // A null column gives a null label, and a column with a null label takes nullLabel.
            // For example, a trade column without a label selects Business.noValue in the trades
            // filter.
            var label = column == null ? null : column.Label ?? nullLabel;
    
            if (chart.SelectedColumn == null)
            {
                chart.SelectedColumn = column;
                FiltersVM.SelectUniqueLabel(filter, label);
            }
            else if (column.Label == chart.SelectedColumn.Label)
            {
                chart.SelectedColumn = null;
                FiltersVM.SelectAllValues(filter);
            }

            RefreshCharts();
        }

        private void PieSeries_TouchStarted(object sender, OxyTouchEventArgs e)
        {
            // A pie with one slice or none ignores taps.
            if (sender is PieSeries series && PieItemList.Count > 1)
            {
                // Hit-tests the touch position without interpolation, giving the nearest slice's
                // PieItem or null.
                TrackerHitResult res = series.GetNearestPoint(e.Position, false);
                PieItem<double> result = res?.Item as PieItem<double>;
                if (result != null)
                {
                    // Every slice is first collapsed and dimmed to alpha 95. SelectSlice then
                    // restores the tapped one, while UnselectCurrentSlice restores full opacity on
                    // all of them.
                    PieItemList.ForEach(it =>
                        {
                            it.IsExploded = false;
                            it.Fill = OxyColor.FromArgb(95, it.Fill.R, it.Fill.G, it.Fill.B);
                        });
                    // Compared by reference: if no slice or a different slice is selected, the
                    // tapped one becomes selected; tapping the selected slice again clears the
                    // selection.
                    if (SelectedState == null || SelectedState != result)
                    {
                        SelectSlice(result);
                    }
                    else if (SelectedState == result)
                    {
                        UnselectCurrentSlice();
                    }
                    // Passing true makes the plot re-read its data, picking up the new Fill and
                    // IsExploded values.
                    PieChartRepartition.InvalidatePlot(true);
                }
            }
        }

        #endregion Event Handling

        #region Functions

        protected override async Task UnloadAsync()
        {
            await base.UnloadAsync();
            // Removes the exact delegate attached in the constructor, which is why the wrapper is
            // kept in a field.
            _pieSeries.TouchStarted -= _pieSeriesTouchStartedHandler.Handler;
        }

        private void SelectSlice(PieItem<double> item)
        {
            // Marks the slice exploded and opaque, then writes filters that include its state
            // before refreshing the bar charts. The pie and late count are not reloaded here.
            item.IsExploded = true;
            SelectedState = item;
            item.Fill = OxyColor.FromRgb(item.Fill.R, item.Fill.G, item.Fill.B);
            UpdateFilters();

            OrganisationsChartVM.RefreshData();
            TradesChartVM.RefreshData();
            if (ShowBiensChart)
            {
                BiensChartVM.RefreshData();
            }
            if (ShowSitesChart)
            {
                SitesChartVM.RefreshData();
            }
        }

        private void UnselectCurrentSlice()
        {
            // SelectedState is cleared before UpdateFilters, so Filters and FiltersNoState become
            // the same string without a state.
            SelectedState = null;
            PieItemList.ForEach(it =>
            {
                it.Fill = OxyColor.FromRgb(it.Fill.R, it.Fill.G, it.Fill.B);
            });
            UpdateFilters();

            OrganisationsChartVM.RefreshData();
            TradesChartVM.RefreshData();
            if (ShowBiensChart)
            {
                BiensChartVM.RefreshData();
            }
            if (ShowSitesChart)
            {
                SitesChartVM.RefreshData();
            }
        }

        private async Task OpenLateDefectsList()
        {
            // Opens the reserves list on its own page, over the same sites and module context.
            var listVm = new DashboardReservesListViewModel(new GlobalReserveAccessService(_moduleContext), _sites, null);
            var page = new ReservesListPage(listVm, false);
            await AppViewModel.Instance.NavigateAsync(page, true, false, null);
        }

        private void UpdateFilters()
        {
            // Module filters are written first. Filters then carries the selected state's number
            // as text (State 2 gives "2"). FiltersNoState is built without a state, or reuses
            // Filters when no slice is selected.
            DashboardAccessor.OprModuleFilter = FiltersVM.BuildOprFilterString();
            DashboardAccessor.GdcModuleFilter = FiltersVM.BuildGdcFilterString();

            var filters = FiltersVM.BuildFiltersString(SelectedState?.State.ToString());
            DashboardAccessor.Filters = filters;
            DashboardAccessor.FiltersNoState = SelectedState == null ? filters : FiltersVM.BuildFiltersString(null);

            FiltersCounter = FiltersVM.ActiveFiltersCount;
        }

        #endregion Functions

        #region Overrides

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = new CancellationToken())
        {
            // Clears the filter state held by DashboardAccessor before new rights and filters are
            // written.
            DashboardAccessor.ResetFilters();
            var formTemplate = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();
            // Late counts are fetched only when the form template both contains and enables the
            // DateButoirFieldId field.
            IsDateButoirEnabled = formTemplate.ContainsField("DateButoirFieldId") && formTemplate.IsFieldEnabled("DateButoirFieldId");
            foreach (var site in _sites)
            {
                foreach (var moduleState in (await ApplicationModules.GetInstanceAsync()).ModuleStates)
                {
                    // A site is recorded for a module only when that module is a defect module and
                    // is enabled for the site in this module context. The module list is fetched
                    // again for each site.
                    var justModuleMaster = moduleState.Module.IsDefectModule() &&
                        await moduleState.Module.IsEnabledAsync(site, _moduleContext);

                    if (justModuleMaster)
                    {
                        // Only OPR, GDC and OBVOBEX have lists. A defect module outside these three
                        // would throw KeyNotFoundException.
                        _modulesRightsDict[moduleState.Module].Add(site.Id);
                    }
                }
            }

            // Rights and module filters are written before any chart load starts.
            DashboardAccessor.SetGdcRightsFilter(_modulesRightsDict);
            DashboardAccessor.SetOprRightsFilter(_modulesRightsDict);

            DashboardAccessor.OprModuleFilter = FiltersVM.BuildOprFilterString();
            DashboardAccessor.GdcModuleFilter = FiltersVM.BuildGdcFilterString();

            // These loads are started without awaiting, so they run while defect ids are fetched
            // and the filter panel loads below.
            LoadRepartitionChart();
            LoadLateCount();
            OrganisationsChartVM.LoadVMAsync();
            TradesChartVM.LoadVMAsync();
            if (ShowBiensChart)
            {
                BiensChartVM.LoadVMAsync();
            }
            if (ShowSitesChart)
            {
                SitesChartVM.LoadVMAsync();
            }

            // Defect ids are handed to FiltersVM before it loads with the form template.
            FiltersVM.InitReserveIds(await DashboardAccessor.GetDefectIdsAsync());
            await FiltersVM.LoadVMAsync(formTemplate);
        }

        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = new CancellationToken())
        {
            await base.ReverseLoadVMAsync(returnedData, ct);
            // Only a DashboardUpdateParameter reporting HasChanged triggers a refresh; any other
            // returned data leaves the charts as they are.
            if (returnedData is DashboardUpdateParameter parameter && parameter.HasChanged)
            {
                RefreshCharts();
            }
        }

        #endregion Overrides

        #region Public methods

        public void HandleFiltersClosed()
        {
            // HasChanged is reset after refreshing, so closing the panel again without edits does
            // nothing.
            if (FiltersVM.HasChanged)
            {
                RefreshCharts();
                FiltersVM.HasChanged = false;
            }
        }

        public void RefreshCharts()
        {
            // Filters are written before any chart reloads. The pie and late count are started
            // without awaiting.
            UpdateFilters();

            OrganisationsChartVM.RefreshData();
            TradesChartVM.RefreshData();
            if (ShowBiensChart)
            {
                BiensChartVM.RefreshData();
            }
            if (ShowSitesChart)
            {
                SitesChartVM.RefreshData();
            }

            LoadRepartitionChart();
            LoadLateCount();
        }

        public async Task LoadLateCount()
        {
            // The accessor returns text, so "7" sets 7. When the feature is off or the text is not
            // an integer, LateCount keeps its previous value.
            if (IsDateButoirEnabled && int.TryParse(await DashboardAccessor.GetLateDefectsCounts(), out int count))
            {
                LateCount = count;
            }
        }

        public async Task LoadRepartitionChart()
        {
            IsRepartitionChartLoading = true;
            var items = await DashboardAccessor.GetDefectsStatesCounts();
            int totalCount = 0;
            this.PieItemList.Clear();

            foreach (var item in items)
            {
                // TotalCount is the sum of all state counts, so 3, 5 and 2 give 10. It is
                // published only after the plot is invalidated.
                totalCount += item.Count;
                // Each slice's colour comes from StateToColorConverter at full opacity, converted
                // to hex and parsed into an OxyColor.
                var itemColor = StateToColorConverter.GetColor(item.State, 1d);
                PieItemList.Add(new PieItem<double>
                {
                    IsExploded = false,
                    Fill = OxyColor.Parse(itemColor.ToHex()),
                    Value = item.Count,
                    State = item.State
                });
            }

            // Recherche d'un état sélectionné
            if (SelectedState != null && FiltersVM.StatesFilter.FilterItems
                .Any(filter => filter.Value == SelectedState.State.ToString() && filter.IsChecked))
            {
                // A selection survives a reload only while its state is still checked in the
                // states filter. Then all slices are dimmed, and the new slice with the same State
                // is exploded and made opaque.
                PieItemList.ForEach(it =>
                {
                    it.IsExploded = false;
                    it.Fill = OxyColor.FromArgb(95, it.Fill.R, it.Fill.G, it.Fill.B);
                });

                var selectedItem = PieItemList.Where(item => item.State == SelectedState.State).FirstOrDefault();
                if (selectedItem != null)
                {
                    selectedItem.IsExploded = true;
                    // SelectedState is swapped to the new instance because Clear dropped the old
                    // one and the touch handler compares by reference.
                    SelectedState = selectedItem;
                    selectedItem.Fill = OxyColor.FromRgb(selectedItem.Fill.R, selectedItem.Fill.G, selectedItem.Fill.B);
                }
            }

            PieChartRepartition.InvalidatePlot(true);
            TotalCount = totalCount;
            IsRepartitionChartLoading = false;
        }

        #endregion Public methods
    }
}
