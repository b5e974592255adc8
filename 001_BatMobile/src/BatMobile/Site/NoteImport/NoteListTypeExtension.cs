/*
 * Maps the list-type strings found in note data to NoteListType, and gives the prefix symbol for
 * each type. Unknown strings map to None, which has an empty symbol.
 */
namespace BatMobile.Site.NoteImport
{
	public static class NoteListTypeExtension
	{
		public static NoteListType TypeFromString(string textType)
		{
			switch (textType)
			{
				case "bullet":
					return NoteListType.Bullet;
				case "checked":
					return NoteListType.Checked;
				case "unchecked":
					return NoteListType.Unchecked;
				case "ordered":
					return NoteListType.Ordered;
				default:
					return NoteListType.None;
			}
		}

		public static string GetSymbol(this NoteListType type, int orderedListCount)
		{
			switch (type)
			{
				case NoteListType.Checked:
					return "✅";
				case NoteListType.Unchecked:
					return "⬜";
				case NoteListType.Ordered:
					// The number comes from the caller, for example 3 gives "3.".
					return $"{orderedListCount}.";
				case NoteListType.None:
					return string.Empty;
				default:
					// Bullet, and any value not listed above, gets a bullet point.
					return "•";
			}
		}
	}
}
