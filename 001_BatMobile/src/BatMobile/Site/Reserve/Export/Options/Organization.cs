using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Site.Reserve.Export.Options
{
	/// <summary>
	/// Plan option for export.
	/// </summary>
	public enum Organization
	{
		/// <summary>
		/// Grouping of reserves in the export.
		/// </summary>
		ParentDesignation,
		Section
	}
}
