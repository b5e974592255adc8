/*
 * Columns that a minute export can show for its notes.
 */
using BatMobile.Site.CompteRendu.Export.Options;

namespace BatMobile.Site.CompteRendu.Export.Options
{
	public enum NotesColumnOption
	{
		Title,
		Number,
		CreationDate,
		Dates,
		Status,
		Color
    }
}
