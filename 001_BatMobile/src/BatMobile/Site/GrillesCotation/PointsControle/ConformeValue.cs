using System;

namespace BatMobile.Site.GrillesCotation.PointsControle
{
	/// <summary>
	/// Control point value.
	/// </summary>
	[Serializable]
	public enum ConformeValue
	{
		/// <summary>
		/// Control point is conformed.
		/// </summary>
		Conforme,

		/// <summary>
		/// Control point is not conformed.
		/// </summary>
		NonConforme,

		/// <summary>
		/// Control point is not applicable.
		/// </summary>
		SansObjet
	}
}
