namespace BatMobile.Site.Reserve.ReservesList
{
	/// <summary>
	/// Template size of a small pdf white page template.
	/// Depends on the width value of the characteristic to determine the appropriate template size.
	/// If the width value is less or equal 3: Small.
	/// If the width value is less or equal 4: Medium.
	/// If the width value is less or equal 7: Large.
	/// </summary>
	public enum TemplateSize
	{
		/// <summary>
		/// The small template size.
		/// </summary>
		Small = 3,

		/// <summary>
		/// The medium template size.
		/// </summary>
		Medium = 4,

		/// <summary>
		/// The large template size.
		/// </summary>
		Large = 7
	}
}
