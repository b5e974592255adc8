namespace BatMobile.Site.Reserve.OBVOBEX
{
    /// <summary>
    /// Represents the possible steps for the signature process on signalement on OBVOBEX
    /// </summary>
	public enum ClientSignatureStep
	{
		/// <summary>
		/// Steps of the client signature flow: information first, then the signature.
		/// </summary>
		Info,
		Signature
	}

}
