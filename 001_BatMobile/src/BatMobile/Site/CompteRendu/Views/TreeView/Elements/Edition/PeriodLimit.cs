/*
 * Picks which bound of a period is meant: its start or its end.
 */
namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
	public enum PeriodLimit
	{
		Start,
		End
	}
}
