namespace BatMobile.Site.Stats.Avancement
{
	/// <summary>
	/// Available display modes for the progress widget.
	/// </summary>
	public enum AdvanceMode
	{
		/// <summary>
		/// No mode defined.
		/// </summary>
		None,

		/// <summary>
		/// Total fixed defects on total defects.
		/// </summary>
		Total,

		/// <summary>
		/// Defects progress for each status.
		/// </summary>
		ByStatus
	}
}
