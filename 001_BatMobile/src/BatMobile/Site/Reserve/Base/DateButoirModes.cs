using BatMobile.Site.Reserve.Base;
using SolbeRia;

namespace BatMobile.Site.Reserve.Base
{
	/// <summary>
	/// Modes of butoir date.
	/// </summary>
	public enum DateButoirModes
	{
		/// <summary>
		/// To date
		/// </summary>
		Date = 0,

		/// <summary>
		/// Not available.
		/// </summary>
		Na = 1,

		/// <summary>
		/// As soon as possibl.
		/// </summary>
		Asap = 2
	}
}
