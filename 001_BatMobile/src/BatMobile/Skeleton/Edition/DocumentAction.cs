/*
 * Document actions as distinct powers of two, so several can be combined with OR; for example,
 * Modified | Added = 6.
 */
namespace BatMobile.Skeleton.Edition
{
	/// <summary>
	/// Actions on documents.
	/// </summary>
	public enum DocumentAction
	{
		None = 0,
		Cancelled = 1 << 0,
		Modified = 1 << 1,
		Added = 1 << 2,
		Deleted = 1 << 3,
		AddNext = 1 << 4,
		RefreshNext = 1 << 5,
		RefreshPendingArrows = 1 << 6
	}
}
