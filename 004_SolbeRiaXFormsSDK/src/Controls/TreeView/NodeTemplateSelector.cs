/*
 * Picks the item template for tree rows. ITree items get TreeTemplate, other INode items get
 * LeafTemplate, and anything else gets null.
 */
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.TreeView
{
    public class NodeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LeafTemplate { get; set; }
        public DataTemplate TreeTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Checked first, so an item that is both ITree and INode gets TreeTemplate.
            if (item is ITree)
                return TreeTemplate;
            else if (item is INode)
                return LeafTemplate;

            return null;
        }
    }
}
