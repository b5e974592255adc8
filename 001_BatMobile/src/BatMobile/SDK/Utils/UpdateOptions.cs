/*
 * Combinable flags describing an app update, for example Updated|Minor = 5.
 */
namespace BatMobile.SDK.Utils
{
	public enum UpdateOptions
	{
		None = 0,
		Updated = 1 << 0,
		Patch = 1 << 1,
		Minor = 1 << 2,
		Major = 1 << 3,
		FirstLaunchEver = 1 << 4
	}
}
