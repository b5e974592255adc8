namespace BatMobile.Services
{
	/// <summary>
	/// Error handling when fetching a resource.
	/// </summary>
	public enum BringResourceErrorHandling
	{
		Nothing,
		ThrowsException,
		ShowsMessages,
		// Names the photo views use: the error only comes back in the result, the view then shows its default file.
		Default = Nothing,
		FallbackToDefaultFile = Nothing
	}
}
