namespace BatMobile.Skeleton.Synchronization
{
	/// <summary>
	/// Possible synchronization states.
	/// </summary>
	public enum SynchronizationState
	{
		/// <summary>
		/// The document has not been synchronized.
		/// </summary>
		NotSynchronized = 0,

		/// <summary>
		/// The document has been synchronized.
		/// </summary>
		Synchronized = 1,

		/// <summary>
		/// The document is to be archived.
		/// </summary>
		ToBeArchived = 2,

		/// <summary>
		/// The document is to be trashed.
		/// </summary>
		ToBeTrashed = 3,

		/// <summary>
		/// The document is archived on the server.
		/// </summary>
		Archived = 4,

		/// <summary>
		/// The document has been trashed on the server.
		/// </summary>
		Trashed = 5
	}
}
