/*
 * A yes-or-no switch for page breaks in a reserve export.
 */
namespace BatMobile.Site.Reserve.Export.Options
{
	public enum PageBreak
	{
		Yes,
		No
	}

}
