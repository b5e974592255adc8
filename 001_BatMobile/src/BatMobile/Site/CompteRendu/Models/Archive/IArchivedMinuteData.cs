namespace BatMobile.Site.CompteRendu.Models.Archive
{
	/// <summary>
	/// Data linked to an archived site minute.
	/// </summary>
	public interface IArchivedMinuteData
	{
		/// <summary>
		/// The id of the archived site minute.
		/// </summary>
		string ArchivedSiteMinuteId { get; set; }
	}
}
