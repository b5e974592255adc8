using BatMobile.Site.Decoupage.Tile;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Site.Decoupage.View
{
    /// <summary>
    /// The section tree view item template.
    /// </summary>
    public class SectionTreeItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the plan template.
        /// </summary>
        /// <value>
        /// The plan template.
        /// </value>
        public DataTemplate PlanTemplate { get; set; }

        /// <summary>
        /// Gets or sets the bien template.
        /// </summary>
        /// <value>
        /// The bien template.
        /// </value>
        public DataTemplate BienTemplate { get; set; }

        /// <summary>
        /// Gets or sets the zone template.
        /// </summary>
        /// <value>
        /// The zone template.
        /// </value>
        public DataTemplate ZoneTemplate { get; set; }

        /// <summary>
        /// When implemented in a derived class, returns an object used to display a given value.
        /// </summary>
        /// <param name="item">The data object to select a template for.</param>
        /// <param name="container">The object instance that the template will be applied to.</param>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Only tree nodes carrying decoupage tile view models are matched; any other item
            // falls through to null.
            if (item is INode<DecoupageBaseTileViewModel> node)
            {
                // Checks run in order plan, bien, zone, and the first type match wins.
                if(node.Data is PlanTileVM)
                {
                    return PlanTemplate;
                }
                else if (node.Data is BienTileVM)
                {
                    return BienTemplate;
                }
                else if (node.Data is ZoneTileVM)
                {
                    return ZoneTemplate;
                }
            }
            // Reached for non-node items and for node data that is none of the three tile types;
            // no fallback template is supplied.
            return null;
        }
    }
}
