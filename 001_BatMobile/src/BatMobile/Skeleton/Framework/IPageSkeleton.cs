namespace BatMobile.Skeleton.Framework
{
	/// <summary>
	/// Model for the page to launch.
	/// </summary>
	public interface IPageSkeleton
	{
		/// <summary>
		/// The view model to use in the page to launch.
		/// </summary>
		IPageSkeletonViewModel ViewModel { get; }
	}
}
