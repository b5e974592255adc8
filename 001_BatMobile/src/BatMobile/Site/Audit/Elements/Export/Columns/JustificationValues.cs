/*
 * Horizontal justification for an audit export column: centered or left-aligned.
 */
using BatMobile.Site.Audit.Elements.Options;

namespace BatMobile.Site.Audit.Elements.Export.Columns
{
	public enum JustificationValues
	{
		Center,
		Left
	}
}
