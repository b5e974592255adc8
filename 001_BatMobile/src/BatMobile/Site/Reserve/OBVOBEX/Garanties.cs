using Newtonsoft.Json;

namespace BatMobile.Site.Reserve.OBVOBEX
{
	/// <summary>
	/// Represents the possible value for garantie of a reserve
	/// </summary>
	public enum Garanties
	{
		/// <summary>
		/// Guarantee of a reserve. None is value 0, so it is what an unset field holds.
		/// </summary>
		None,
		Livraison,
		TrenteJours,
		Obvobex,
		Biennale,
		Decennale,
	}

}
