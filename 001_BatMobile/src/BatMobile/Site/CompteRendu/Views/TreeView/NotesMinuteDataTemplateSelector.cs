/*
 * Chooses the tree-view template for an item from the runtime type of the view model its node
 * wraps: title view models get TitleTemplate and note view models get NoteTemplate.
 */
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    public class NotesMinuteDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TitleTemplate { get; set; }
        public DataTemplate NoteTemplate { get; set; }


        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The safe cast gives null for items that are not nodes of this element type.
            var node = (item as INode<MinuteElementViewModelBase>);
            if (node != null)
            {
                if (node.Data is MinuteElementTitleViewModel)
                    return this.TitleTemplate;
                if (node.Data is MinuteElementNoteViewModel)
                    return this.NoteTemplate;
            }
            // Reached for non-node items and for data of any other view-model type.
            return null;
        }
    }
}
