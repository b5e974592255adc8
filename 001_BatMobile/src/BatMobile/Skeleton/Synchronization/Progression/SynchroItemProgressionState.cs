namespace BatMobile.Skeleton.Synchronization.Progression
{
	/// <summary>
	/// State of progress of a SynchroItem.
	/// </summary>
	public enum SynchroItemProgressionState
	{
		/// <summary>
		/// The item is not currently running.
		/// </summary>
		WaitingToStart,

		/// <summary>
		/// The item is running.
		/// </summary>
		InProgress,

		/// <summary>
		/// The item has completed successfully
		/// </summary>
		Completed,

		/// <summary>
		///  The item is in error. See <see cref="SynchroItemProgression.InError"/> to retrieve the error.
		/// </summary>
		InError
	}
}
