using BatMobile.Site.CompteRendu.Export.Options;

namespace BatMobile.Site.CompteRendu.Export.Options
{
    /// <summary>
    /// Presence sections options
    /// </summary>
	public enum PresencesSection
	{
		/// <summary>
		/// The two presence tables the export can show.
		/// </summary>
		Intervenants,
		Prestataires
	}
}
