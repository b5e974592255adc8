using System;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Skeleton.Framework;
using MoreLinq;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Plan {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanPage : PageSkeleton, ITrackablePage {
        /// <summary>
        /// Name reported to usage tracking; the page is tracked on every visit.
        /// </summary>
        public string FriendlyName => "Drawing";

        public bool TrackOnce => false;

        public PlanPage(IPageSkeletonViewModel vm) : base(vm)
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(offPlanStack, CreateReserveItemTemplate());
        }

        /// <summary>
        /// The pins are drawn once the plan is rendered, as on the audit plan.
        /// </summary>
        async void DocumentView_DocumentRendered(object sender, EventArgs e)
        {
            if (ViewModel is PlanViewModel planVM)
            {
                await planVM.DisplayElementsAsync(System.Threading.CancellationToken.None);
            }
        }
    }
}
