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
		NoInternet
	}
}
