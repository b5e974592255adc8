/*
 * Builds the dashboard screen around a filters drawer and charts. The constructor creates the
 * drawer from the view model's filter state before the XAML loads, and a command opens that drawer
 * as a popup. When the drawer closes, the view model is told to react to the filters, and that
 * subscription is removed when the page is popped. Chart panning is mirrored into a bindable flag,
 * and each resize re-lays the stack and refreshes the charts.
 */
using System;
using System.Threading.Tasks;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Services;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : PageSkeleton, ITrackablePage
    {
        public DashboardPage(DashboardViewModel vm) : base(vm)
        {
            _filtersDrawer = new FiltersDrawer(vm.FiltersVM);
            // Stored in a field so that IsPopping can unsubscribe the same Handler instance.
            _filtersDrawerClosingHandler = new WeakEventHandler<EventArgs>(FiltersDrawer_OnDrawerClosed);
            _filtersDrawer.OnDrawerClosed += _filtersDrawerClosingHandler.Handler;
            OpenFiltersDrawerCommand = new MutexAsyncCommand(OpenDrawer);
            InitializeComponent();
        }

        private bool _isAnyChartPanning;
        /// <summary>
        /// Raises a property-change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsAnyChartPanning { get { return _isAnyChartPanning; } set { _isAnyChartPanning = value; OnPropertyChanged();} }
        private readonly FiltersDrawer _filtersDrawer;
        private WeakEventHandler<EventArgs> _filtersDrawerClosingHandler ;
        public string FriendlyName => "Dashboard";
        public bool TrackOnce => false;

        private void FiltersDrawer_OnDrawerClosed(object sender, EventArgs e)
        {
            // Does nothing if the binding context is not a DashboardViewModel.
            var vm = BindingContext as DashboardViewModel;
            vm?.HandleFiltersClosed();
        }

        private async Task OpenDrawer()
        {
            await DisplayPopupService.Instance.ShowPopupAsync(_filtersDrawer);
        }

        public MutexAsyncCommand OpenFiltersDrawerCommand { get; private set; }

        private void OnChartIsPanningChanged(object sender, PanEventArgs e)
        {
            IsAnyChartPanning = e.IsPanning;
        }
        
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var vm = BindingContext as DashboardViewModel;

            if (vm == null) return;

            // Only phones in portrait stack vertically. Tablets and other devices stay horizontal
            // in either orientation.
            var toVertical = Orientation == PageOrientation.Vertical && Device.Idiom == TargetIdiom.Phone;
            stack.Orientation = toVertical ? StackOrientation.Vertical : StackOrientation.Horizontal;

            vm.PieChartRepartition.InvalidatePlot(false);

            organisationsPlot.RefreshChart(false);
            tradesPlot.RefreshChart(false);
        }

        public override void IsPopping()
        {
            base.IsPopping();
            // Without this, a later close of the drawer would still call back into this page.
            _filtersDrawer.OnDrawerClosed -= _filtersDrawerClosingHandler.Handler;
        }
    }
}
