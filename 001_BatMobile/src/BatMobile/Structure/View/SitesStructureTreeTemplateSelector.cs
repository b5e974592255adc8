/*
 * Picks the tree row template for each node from the type of its tile view model. Site tiles use
 * SiteTemplate, and every other tile, site groups included, uses SiteGroupTemplate. Items that are
 * not tile nodes get no template (null).
 */
using BatMobile.Site;
using BatMobile.Structure.Models;
using BatMobile.SDK.Controls.Tile;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using Xamarin.Forms;

namespace BatMobile.Structure.View
{
	public class SitesStructureTreeTemplateSelector : DataTemplateSelector
	{
		public DataTemplate SiteTemplate { get; set; }
		public DataTemplate SiteGroupTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if (!(item is INode<TileViewModel> treeItem))
			{
				return null;
			}
			switch (treeItem.Data)
			{
				case SiteTileViewModel _:
					return SiteTemplate;
				case SiteGroupTileViewModel _:
				default:
					return SiteGroupTemplate;
			}
		}
	}
}
