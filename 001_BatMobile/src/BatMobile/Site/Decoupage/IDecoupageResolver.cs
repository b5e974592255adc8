using BatMobile.Site.Decoupage.Model;

namespace BatMobile.Site.Decoupage
{
	/// <summary>
	/// Resolve a decoupage objec to any type.
	/// </summary>
	/// <typeparam name="T">A resolved type.</typeparam>
	public interface IDecoupageResolver<T>
	{
		/// <summary>
		/// One overload per decoupage type, picked from the argument's static type.
		/// </summary>
		T Resolve(ZoneModel zone);
		T Resolve(BienModel bien);
		T Resolve(PlanModel plan);
    }
}
