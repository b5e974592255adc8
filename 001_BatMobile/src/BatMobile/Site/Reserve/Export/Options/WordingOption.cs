/*
 * Wording choices for reserve exports; Defects is the only one defined.
 */
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Site.Reserve.Export.Options
{
	public enum WordingOption
	{
		Defects
	}
}
