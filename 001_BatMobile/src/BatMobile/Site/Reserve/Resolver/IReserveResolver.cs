using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.OPR;

namespace BatMobile.Site.Reserve.Resolver
{
	/// <summary>
	/// Resolve a reserve object to any type.
	/// </summary>
	/// <typeparam name="T">A resolved type.</typeparam>
	public interface IReserveResolver<T>
	{
			/// <summary>
		/// Resolve an opr reserve.
		/// </summary>
		/// <param name="r">The reserve to resolve.</param>
		/// <returns>The resolved value.</returns>
		T Resolve(ReserveOprModel r);

		/// <summary>
		/// Resolve a gdc reserve.
		/// </summary>
		/// <param name="r">The reserve to resolve.</param>
		/// <returns>The resolved value.</returns>
		T Resolve(ReserveGdcModel r);
	}
}
