namespace BatMobile.Skeleton.Framework
{
    /// <summary>
    /// The navigation bar's context until the page's constructor gives it its view model.
    /// </summary>
    public class SkeletonNavBarModel
    {
    }
}
