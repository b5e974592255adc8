/*
 * Declares a static loading flag shared by every ReleaseView instance.
 */
namespace BatMobile.Skeleton.ReleaseNotes
{
    public partial class ReleaseView
    {
        static bool _isLoading = false;
    }
}
