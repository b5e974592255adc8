/*
 * Hosts a plan information page built on the shared page skeleton, passing the view model and
 * home-navigation choice to the base class. Demo sessions get an extra contact toolbar button, and
 * the page reports a fixed name and tracking flag through ITrackablePage.
 */
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Utils.Tracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Controls.FontControls;
using FontAwesomeTypes = SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Plan.PlanInformation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanInformationPage : PageSkeleton, ITrackablePage
    {
        public PlanInformationPage(IPageSkeletonViewModel vm, bool canGoHome = true) : base(vm, false, canGoHome, false)
        {
            if (Session.IsDemoSession)
            {
                // Inserting at index 0 places the contact button ahead of the existing primary
                // toolbar items.
                ToolBarItemsPrimary.Insert(0,
                    new SkeletonToolBarItem("\uF059", Wording.Skeleton.contact, new Command(async () => await DisplayContactPopup()),
                        FontAwesomeTypes.Light));
            }

            InitializeComponent();
        }

        public string FriendlyName
        {
            get
            {
                // The name is a constant, so every instance reports the same name.
                return "Drawing info";
            }
        }

        public bool TrackOnce
        {
            // Fixed at false for every instance of this page.
            get { return false; }
        }
    }
}
