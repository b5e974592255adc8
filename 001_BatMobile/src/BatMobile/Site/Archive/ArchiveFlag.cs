namespace BatMobile.Site.Archive
{
	/// <summary>
	/// Flags for the state of the archive of a model.
	/// </summary>
	public enum ArchiveFlag
	{
		/// <summary>
		/// Document has not archived property.
		/// </summary>
		NotArchived,

		/// <summary>
		/// Document is to be archived.
		/// </summary>
		ToArchive,

		/// <summary>
		/// Document is to be unarchived.
		/// </summary>
		ToUnArchive,

		/// <summary>
		/// Document is archived.
		/// </summary>
		Archived
	}
}
