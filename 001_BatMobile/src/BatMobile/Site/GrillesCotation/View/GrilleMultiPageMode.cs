namespace BatMobile.Site.GrillesCotation.View
{
	/// <summary>
	/// Page modes of a grille view.
	/// </summary>
	public enum GrilleMultiPageMode
	{
		/// <summary>
		/// Layout page mode.
		/// </summary>
		CheckList,

		/// <summary>
		/// Plans page mode.
		/// </summary>
		Plans
	}

}
