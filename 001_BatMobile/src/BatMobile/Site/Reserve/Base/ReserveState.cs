namespace BatMobile.Site.Reserve.Base
{
	/// <summary>
	/// Pending is -1, outside the 1 to 4 range of the other states. Value 0 matches no named state,
	/// so an unset field holds an unnamed value.
	/// </summary>
	public enum ReserveState
	{
		Raised = 1,
		Corrected = 2,
		Validated = 3,

		/// <summary>
		/// Canceled for any reason possible.
		/// </summary>
		Aborted = 4,

		/// <summary>
		/// Processed in a later or an earlier report.
		/// </summary>
		ProcessedInFuturRapport = 5,
		ProcessedInPreviousRapport = 6,

		Pending = -1
	}
}
