namespace BatMobile.Skeleton.Synchronization
{
	/// <summary>
	/// Synchronization options for site import after opening, creating new or accessing to the qr.
	/// </summary>
	public enum SynchronizationOptions
	{
		/// <summary>
		/// Both side synchronization.
		/// </summary>
		ReadWrite,

		/// <summary>
		/// Only import from the server.
		/// </summary>
		ReadOnly,

		/// <summary>
		/// Only export from the local.
		/// </summary>
		WriteOnly
	}
}
