/*
 * Page orientation for a reserve export: portrait or landscape.
 */
namespace BatMobile.Site.Reserve.Export.Options
{
	public enum Orientation
	{
		Portrait,
		Landscape
	}
}
