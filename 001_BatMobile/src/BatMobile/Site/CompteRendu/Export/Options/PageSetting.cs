/*
 * Page layout switches for minute exports: page breaks and empty sections.
 */
using BatMobile.Site.CompteRendu.Export.Options;

namespace BatMobile.Site.CompteRendu.Export.Options
{
	public enum PageSetting
	{
		PageBreaks,
		EmptySections
	}
}
