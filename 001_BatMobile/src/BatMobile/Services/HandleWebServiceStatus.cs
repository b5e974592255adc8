namespace BatMobile.Services
{
	/// <summary>
	/// Outcome of a web service call.
	/// </summary>
	public enum HandleWebServiceStatus
	{
		Success,
		Error,
		CriticalError,
		NewOnlineVersion,
		/// <summary>
		/// The server answered with its status error (its state shown to the user).
		/// </summary>
		StatusException,
		NoInternet
	}
}
