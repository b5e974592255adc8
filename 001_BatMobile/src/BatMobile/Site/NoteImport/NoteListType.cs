/*
 * List styles an imported note line can have, or None for no list.
 */
namespace BatMobile.Site.NoteImport
{
	public enum NoteListType
	{
		None,
		Bullet,
		Checked,
		Unchecked,
        Ordered
	}
}
