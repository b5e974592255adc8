/*
 * Builds the row view for a tree leaf: a draggable wrapper around a templated control, with drag
 * and template settings bound to this tree view and the item bound to the row's binding context.
 */
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using Tree = SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.TreeView
{
    public partial class TreeView : ExtendedScrollView
    {
        #region Methods

        private object LoadLeafTemplate()
        {
            var draggableView = new Controls.DragAndDrop.DraggableView();
            var leafControl = new TemplatedControl();

            // A new name scope on the wrapper holds the inner control under "leafControl", so it
            // can be found by name from the wrapper.
            var nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(draggableView, nameScope);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("leafControl", leafControl);
            if (leafControl.StyleId == null)
            {
                leafControl.StyleId = "leafControl";
            }

            draggableView.SetBinding(DraggableView.DragModeProperty, new Binding { Source = this, Path = "DragMode" });
            // Path "." binds to the row's binding context itself, so the leaf item becomes the
            // drag context.
            draggableView.SetBinding(DraggableView.DragContextProperty, new Binding { Path = "." });
            draggableView.SetBinding(DraggableView.IsDraggableProperty, new Binding { Source = this, Path = "CanDrag" });
            // The 24-unit left margin indents the leaf row.
            draggableView.Margin = new Thickness(24, 0, 0, 0);
            draggableView.ClickContainer = leafControl;

            // Async loading is set directly as a constant rather than bound.
            leafControl.SetValue(TemplatedControl.AsyncLoadingProperty, true);
            leafControl.SetBinding(TemplatedControl.GetSkeletonLoaderHeightDelegateProperty, new Binding { Source = this, Path = "GetSkeletonLoaderHeightDelegate" });
            leafControl.SetBinding(TemplatedControl.ItemTemplateProperty, new Binding { Source = this, Path = "ItemTemplateSelector" });
            leafControl.SetBinding(TemplatedControl.ItemProperty, new Binding { Path = "." });

            draggableView.Content = leafControl;

            return draggableView;
        }

        #endregion Methods
    }
}
