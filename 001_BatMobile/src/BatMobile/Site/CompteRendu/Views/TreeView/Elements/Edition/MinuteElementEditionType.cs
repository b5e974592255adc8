/*
 * Result of editing a minute element: modified, deleted, or None.
 */
namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
	public enum MinuteElementEditionType
	{
		Modified,
        Deleted,
        None,
	}
}
