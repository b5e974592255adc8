namespace BatMobile.Site.CompteRendu.Views.TreeView
{
	/// <summary>
	/// How the minute tree is displayed.
	/// </summary>
	public enum MinuteTreeVisualizationMode
	{
		/// <summary>
		/// Arborescent visualization mode.
		/// </summary>
		List,

		/// <summary>
		/// A simplifier visualization mode.
		/// </summary>
		Planning
	}
}
