/*
 * Tells a plain note apart from a task in a minute.
 */
namespace BatMobile.Site.CompteRendu.Elements
{
	public enum MinuteNoteType
	{
		Note,
		Task
	}
}
