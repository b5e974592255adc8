namespace BatMobile.Site.Plan.Mesure
{
	/// <summary>
	/// Mst units for measures.
	/// </summary>
	public enum MeasureUnit
	{
		/// <summary>
		/// Meter unit.
		/// </summary>
		Meter,

		/// <summary>
		/// Centimeter unit.
		/// </summary>
		Centimeter,

		/// <summary>
		/// Foot unit.
		/// </summary>
		Foot,

		/// <summary>
		/// Inch unit.
		/// </summary>
		Inch,

		/// <summary>
		/// Square meter unit.
		/// </summary>
		SquareMeter,

		/// <summary>
		/// Square foot unit.
		/// </summary>
		SquareFoot
	}
}
