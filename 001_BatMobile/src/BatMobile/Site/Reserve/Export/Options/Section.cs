using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Site.Reserve.Export.Options
{
	/// <summary>
	/// Section option.
	/// </summary>
	public enum Section
    {
	    /// <summary>
	    /// Front page section.
	    /// </summary>
	    FrontPage,

	    /// <summary>
	    /// Intervenants section.
	    /// </summary>
	    Intervenants,

	    /// <summary>
	    /// Grilles section.
	    /// </summary>
	    Grilles,

	    /// <summary>
	    /// Table section.
	    /// </summary>
	    Table,

	    /// <summary>
	    /// Photos section.
	    /// </summary>
	    Photos,

	    /// <summary>
	    /// Photos section for corrections.
	    /// </summary>
	    CorrectionPhotos,

        /// <summary>
        /// Photos section for comments.
        /// </summary>
        CommentPhotos,

	    /// <summary>
	    /// Quitus section.
	    /// </summary>
	    Quitus,

	    /// <summary>
	    /// Plans section.
	    /// </summary>
	    Plans,

	    /// <summary>
	    /// Ficher de contacts
	    /// </summary>
	    Contacts
	}
}
