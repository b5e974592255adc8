/*
 * Progress of a minute note: to do, in progress or done.
 */
namespace BatMobile.Site.CompteRendu.Elements
{
	public enum MinuteNoteState
	{
		Todo,
		InProgress,
		Done
	}
}
