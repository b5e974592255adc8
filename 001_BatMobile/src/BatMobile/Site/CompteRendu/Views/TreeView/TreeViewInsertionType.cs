namespace BatMobile.Site.CompteRendu.Views.TreeView
{
	public enum TreeViewInsertionType
	{
		/// <summary>
		/// Inserts a title below the current element.
		/// </summary>
		TitleUnder,

		/// <summary>
		/// We insert under the current note
		/// </summary>
		NoteUnder,

		/// <summary>
		/// We insert in the minute in the selected section.
		/// </summary>
		TitleInside,

		/// <summary>
		/// We insert in the section.
		/// </summary>
		NoteInside,

		/// <summary>
		/// Inserts a free note below the current note.
		/// </summary>
		NoteLibreUnder,

		/// <summary>
		/// We insert a new free note in the selected section.
		/// </summary>
		NoteLibreInside
	}
}
