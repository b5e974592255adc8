namespace BatMobile.Site.GED.Docs
{
	/// <summary>
	/// States of documents signatures.
	/// </summary>
	public enum SignatureState
	{
		/// <summary>
		/// Default is value 0, so an unset state means not signed.
		/// </summary>
		Default,
		Signed
	}
}
