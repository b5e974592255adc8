/*
 * The four split modes offered by reserve export options.
 */
namespace BatMobile.Site.Reserve.Export.Options
{
	public enum SplitOption
	{
		ADJUSTED,
		LARGE,
		NONE,
		DETAILED
	}
}
