/*
 * Three-member enum; Back is zero and therefore the default value.
 */
namespace BatMobile.Skeleton.Framework
{
	public enum NavigationBackAction
	{
        Back,
        Check,
        Cancel
    }
}
