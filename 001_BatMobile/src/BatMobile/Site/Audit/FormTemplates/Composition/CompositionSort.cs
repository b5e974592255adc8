namespace BatMobile.Site.Audit.FormTemplates.Composition
{
	/// <summary>
	/// Sort order for composition elements.
	/// </summary>
	public enum CompositionSort
	{
		/// <summary>
		/// First sorted by form name, then by group name.
		/// </summary>
		FormThenGroup,

		/// <summary>
		/// First sorted by group name, then by form name.
		/// </summary>
		GroupThenForm,
	}
}
