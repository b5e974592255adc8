using BatMobile.Site.Audit.Viewer;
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
