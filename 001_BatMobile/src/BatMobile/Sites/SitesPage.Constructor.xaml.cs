/*
 * Builds the sites list page on the skeleton base and reports it for tracking under a fixed name
 * on every visit. In demo sessions it adds a contact button to the primary toolbar, and that
 * button opens the contact popup only when the page is not loading.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Controls.TabbedView;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Utils.Tracking;
using SolbeRia.XForms.SDK.Controls.FontAwesome;

namespace BatMobile.Sites
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SitesPage : PageSkeleton, ITrackablePage
    {
        protected bool _isInit = false;

        public string FriendlyName => "Sites list";

        public bool TrackOnce => false;

        public SitesPage(IPageSkeletonViewModel vm) : base(vm, false, false)
        {
            if (ApplicationServices.Session.IsDemoSession)
            {
                // Index 0 places the contact button ahead of any primary toolbar items that
                // already exist.
                ToolBarItemsPrimary.Insert(0, new SkeletonToolBarItem('\uF059'.ToString(),
                                                    Wording.Skeleton.contact,
                                                    new MutexAsyncCommand(() => DisplayContactPopup()),
                                                    FontAwesomeTypes.Solid));
            }
            InitializeComponent();
        }

        private async Task DisplayContactPopup()
        {
            // Comparing the nullable result to false means a null view model skips the popup, as a
            // loading one does.
            if (ViewModel?.IsLoading == false)
            {
                await ApplicationServices.DisplayContactPopup();
            }
        }
    }
}
