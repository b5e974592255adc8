/*
 * Shows a tabbed defect form that jumps back to its first tab when the view model's edited reserve
 * changes, and reports each tab change to analytics.
 */
using System.Linq;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReserveFormPage : global::BatMobile.Skeleton.Framework.PageSkeleton, global::BatMobile.SDK.Utils.Tracking.ITrackablePage {

        public string FriendlyName { 
            // Reads the current tab, so it needs the tabs created by InitializeComponent.
            get => $"Defect form ({tabs.CurrentTab.TrackingName})";
        }

        public bool TrackOnce {
            get => false;
        }

        public ReserveFormPage(ReserveFormViewModel vm)
        : base(vm, false, false)
        {
            vm.EditedReserveHandler = new SolbeRia.XForms.SDK.Utils.WeakEventHandler<System.EventArgs>(this.EditedReserveChanged);
            // The view model's event is subscribed through the wrapper assigned just above, not to
            // the page method directly.
            vm.EditedReserveChanged += new System.EventHandler(vm.EditedReserveHandler.Handler);

            InitializeComponent ();
        }

        private async void EditedReserveChanged (object sender, System.EventArgs e)
        {
            await this.tabs.ChangeTab(this.tabs.TabbedPageItems.First());
            await this.descriptionTabView.ResetScroll();
        }

        private void TabChanged (object sender, System.EventArgs e)
        {
            Services.SegmentAnalyticsService.TrackPage(this);
        }
    }
}
