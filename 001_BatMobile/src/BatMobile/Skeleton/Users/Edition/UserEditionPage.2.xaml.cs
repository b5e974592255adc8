using BatMobile.SDK.Utils.Tracking;
using BatMobile.Skeleton.Framework;

namespace BatMobile.Skeleton.Users.Edition
{
    public partial class UserEditionPage : PageSkeleton, ITrackablePage
    {
    }
}
