namespace BatMobile.Site.CompteRendu.Models.Elements
{
	/// <summary>
	/// Identifies the mode of computation of the duration value for a delai.
	/// Auto: Delay is calculated base on the value of the start and end date.
	/// Custom: Delay is manually entered
	/// </summary>
	public enum DelayComputationMode
	{
		/// <summary>
		/// Auto is value 0, so an unset mode computes the delay from the dates.
		/// </summary>
		Auto,
		Custom
	}
}
