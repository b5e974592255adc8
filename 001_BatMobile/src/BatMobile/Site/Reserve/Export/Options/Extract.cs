namespace BatMobile.Site.Reserve.Export.Options
{
	/// <summary>
	/// Represents the two state extract - yes or no.
	/// </summary>
	public enum Extract
	{
		/// <summary>
		/// Yes is value 0, so an unset value means Yes.
		/// </summary>
		Yes,
		No,
	}
}
