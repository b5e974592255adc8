namespace BatMobile.Site.Reserve.Export.Options
{
	/// <summary>
	/// Represents the acceptance status of the defect.
	/// </summary>
	public enum AcceptanceStatus
	{
		/// <summary>
		/// Accepted is value 0, so it is what an unset status holds.
		/// </summary>
		Accepted, AcceptedWithDefects, Rejected
	}
}
