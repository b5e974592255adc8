namespace BatMobile.Skeleton
{
	/// <summary>
	/// Server state status.
	/// </summary>
	public enum ServerStateStatus
	{
		/// <summary>
		/// Server is on.
		/// </summary>
		On,

		/// <summary>
		/// Server is off.
		/// </summary>
		Off,
		/// <summary>
		/// Server is under maintenance.
		/// </summary>
		Maintenance,

		/// <summary>
		/// Other state of the server.
		/// </summary>
		Other
	}
}
