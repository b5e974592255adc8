namespace BatMobile.Skeleton.Navigation
{
    /// <summary>
    /// Data handed to a page when navigating to it, or back to it.
    /// </summary>
    public interface INavigationParameter
    {
    }
}
