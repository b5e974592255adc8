namespace BatMobile.Skeleton.Synchronization.Exceptions
{
	/// <summary>
	/// Why a version number is rejected: below the supported range or above it.
	/// </summary>
	public enum VersionError
	{
		/// <summary>
		/// The version number is inferior to the last pivot.
		/// </summary>
		TooOld,

		/// <summary>
		/// The version number is superior to the last version of belnerel.
		/// </summary>
		TooRecent
	}
}
