using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.OPR;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.Resolver
{
	/// <summary>
	/// Resolve a reserve object to any type.
	/// </summary>
	/// <typeparam name="T">A resolved type.</typeparam>
	public interface IReserveResolverAsync<T>
	{
		/// <summary>
		/// Resolve an opr reserve.
		/// </summary>
		/// <param name="r">The reserve to resolve.</param>
		/// <returns>A task.</returns>
		Task<T> ResolveAsync(ReserveOprModel r);

		/// <summary>
		/// Resolve a gdc reserve.
		/// </summary>
		/// <param name="r">The reserve to resolve.</param>
		/// <returns>A task.</returns>
		Task<T> ResolveAsync(ReserveGdcModel r);
	}
}
