namespace BatMobile.Site.Reserve.OBVOBEX
{
	/// <summary>
	/// Represents the possible value for quitus signature garanties
	/// </summary>
	public enum QuitusSignatureMode
	{
		/// <summary>
		/// Who signs the quitus.
		/// </summary>
		Subcontractor,
		Client
	}
}
