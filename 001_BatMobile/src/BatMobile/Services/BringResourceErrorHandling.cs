namespace BatMobile.Services
{
	/// <summary>
	/// Error handling when fetching a resource.
	/// </summary>
	public enum BringResourceErrorHandling
	{
		Nothing,
		ThrowsException,
		ShowsMessages
	}
}
