using BatMobile.Modules;

namespace BatMobile.Site
{
	/// <summary>
	/// A service that provides information about the current access.
	/// </summary>
	public interface IAccessService
	{
		/// <summary>
		/// Gets context about current module authorizations.
		/// </summary>
		ModuleContext ModuleContext { get; }
	}
}
