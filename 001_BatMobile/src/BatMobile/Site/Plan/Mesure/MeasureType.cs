using System;

namespace BatMobile.Site.Plan.Mesure
{
	/// <summary>
	/// The type of measure used.
	/// </summary>
	[Flags]
	public enum MeasureType
	{
		/// <summary>
		/// The area.
		/// </summary>
		Surface = 1 << 1,

		/// <summary>
		/// The length.
		/// </summary>
		Polyline = 1 << 2
	}
}
