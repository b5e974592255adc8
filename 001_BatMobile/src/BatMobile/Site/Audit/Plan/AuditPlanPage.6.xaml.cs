using BatMobile.Base.Infrastructure;
using BatMobile.Data.Audit;
using BatMobile.Mobile.Core.Framework;
using BatMobile.Site.Audit.Button;
using BatMobile.Site.Audit.PageState;
using BatMobile.Site.Audit.Plan.Draw;
using BatMobile.Site.Audit.Viewer;
using BatMobile.Skeleton.Button;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Plan
{
    public partial class AuditPlanPage : PageSkeleton
    {

    }
}
