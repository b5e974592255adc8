/*
 * A tree node for the clipboard that exposes a settable child count.
 */
namespace BatMobile.Site.CompteRendu.Views.TreeView.Clipboard
{
	public interface ICopyableTree {
		int ChildrenCount { get; set; }
	}
}
