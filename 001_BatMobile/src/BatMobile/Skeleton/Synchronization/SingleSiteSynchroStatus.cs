namespace BatMobile.Skeleton.Synchronization
{
	/// <summary>
	/// Possible global results of site synchronization.
	/// </summary>
	public enum SingleSiteSynchroStatus
	{
		/// <summary>
		/// The values are powers of two, so they can be combined. For example, Success | Deleted is
		/// 5. There is no [Flags] attribute.
		/// </summary>
		Success = 1,
		Error = 2,
		Deleted = 4,
		Unavailable = 8

	}
}
