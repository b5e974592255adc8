/*
 * Builds the data template for one tree node: a vertical stack with a drop area on top and a stack
 * of child nodes below, bound to the node's Items and HasItems. The drop area is a frame inside a
 * content view. That view carries a DroppableEffect, whose command and height animations bind back
 * to the TreeView, and a DropAreaVisibilityBehavior that shows or hides the frame as drag state
 * changes. Children come from a nested template that receives the root stack and the TreeView as
 * parent values. Resources are looked up in the TreeView's own dictionary first, then the
 * application's.
 */
using SolbeRia.XForms.SDK.Animations;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using Xamarin.Forms.Internals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.TreeView
{
    public partial class TreeView : ExtendedScrollView
    {
        /// <summary>
        /// The lambda runs each time the template is applied, so every node gets its own frame,
        /// actions and behavior, and none are shared between nodes.
        /// </summary>
        private DataTemplate CreateNodeTemplate()
        {
            DataTemplate rootDataTemplate = new DataTemplate(() =>
            {
                var rootStack = new StackLayout
                {
                    Spacing = 0,
                    Padding = new Thickness(0)
                };

                // InputTransparent stops this wrapper from taking touch input itself.
                var containerView = new ContentView
                {
                    Padding = new Thickness(0, 4),
                    InputTransparent = true
                };

                var dropAtFirstFrame = new Frame { StyleId = "dropAtFirstFrame" };

                // Bindings with Source set to this read the TreeView, while those with only a path
                // read the node's binding context, so Path "." hands the node object itself to the
                // drop command.
                containerView.SetBinding(DroppableEffect.DropCommandProperty, new Binding { Source = this, Path = nameof(DropAtFirstCommand) });
                containerView.SetBinding(DroppableEffect.DropCommandParameterProperty, new Binding { Path = "." });
                containerView.SetValue(DroppableEffect.TargetParentProperty, false);

                // Both actions animate the same frame: this one returns it to DropAreasHeight, the
                // activated one below grows it to HoveredDropAreasHeight.
                var deactivatedAction = new SizeAndColorAction();
                deactivatedAction.SetValue(AnimationBase.TargetObjectProperty, dropAtFirstFrame);
                deactivatedAction.SetBinding(SizeAndColorAction.FinalHeightProperty, new Binding { Source = this, Path = nameof(DropAreasHeight) });
                // The cast throws if the resource is not an int.
                deactivatedAction.Duration = (int)FindResource("animationDuration");
                containerView.SetValue(DroppableEffect.DeactivatedActionProperty, deactivatedAction);

                var activatedAction = new SizeAndColorAction();
                activatedAction.SetValue(AnimationBase.TargetObjectProperty, dropAtFirstFrame);
                activatedAction.SetBinding(SizeAndColorAction.FinalHeightProperty, new Binding { Source = this, Path = nameof(HoveredDropAreasHeight) });
                activatedAction.Duration = (int)FindResource("animationDuration");
                containerView.SetValue(DroppableEffect.ActivatedActionProperty, activatedAction);

                containerView.Effects.Add(new DroppableEffect());

                var visibilityBehavior = new DropAreaVisibilityBehavior();
                visibilityBehavior.SetBinding(DropAreaVisibilityBehavior.ShowProperty, new Binding { Source = this, Path = nameof(ShowDropAreas) });
                visibilityBehavior.AnimationTarget = dropAtFirstFrame;
                visibilityBehavior.SetBinding(DropAreaVisibilityBehavior.DragContextProperty, new Binding { Source = this, Path = nameof(DragContext) });
                visibilityBehavior.SetValue(DropAreaVisibilityBehavior.DropAtFirstProperty, true);
                // The behavior gets the current node as its drop context, alongside the tree-wide
                // DragContext.
                visibilityBehavior.SetBinding(DropAreaVisibilityBehavior.DropContextProperty, new Binding { Path = "." });
                visibilityBehavior.SetBinding(DropAreaVisibilityBehavior.VisibleHeightRequestProperty, new Binding { Source = this, Path = nameof(DropAreasHeight) });
                containerView.Behaviors.Add(visibilityBehavior);

                // The resting height matches the value the deactivated action animates back to.
                dropAtFirstFrame.SetBinding(HeightRequestProperty, new Binding { Source = this, Path = nameof(DropAreasHeight) });
                dropAtFirstFrame.Style = (Style)FindResource("dropAreaStyle");

                // Clipping keeps the drop zone template's content inside the frame while its
                // height animates.
                var dropAreaContainerView = new ContentView { IsClippedToBounds = true };
                dropAreaContainerView.SetBinding(TemplatedView.ControlTemplateProperty, new Binding { Source = this, Path = nameof(DropZoneTemplate) });

                dropAtFirstFrame.Content = dropAreaContainerView;
                containerView.Content = dropAtFirstFrame;
                rootStack.Children.Add(containerView);

                var childrenStack = new StackLayout
                {
                    StyleId = "childrenStack",
                    Spacing = 0,
                    Margin = new Thickness(0)
                };

                // The child stack is hidden when HasItems is false, and BindableLayout builds one
                // view per entry in Items.
                childrenStack.SetBinding(IsVisibleProperty, new Binding { Path = nameof(ITree.HasItems) });
                childrenStack.SetBinding(BindableLayout.ItemsSourceProperty, new Binding { Path = nameof(ITree.Items) });
                // Each child is built by the node template (TreeView.ChildNodeTemplate), which finds "childrenStack"
                // through this scope and "this" through the tree's.
                NameScope.SetNameScope(rootStack, new NameScope());
                ((INameScope)NameScope.GetNameScope(rootStack)).RegisterName("childrenStack", childrenStack);
                // A new loader is created for every child item, each pointing its parent values at
                // this node's root stack and the TreeView.
                BindableLayout.SetItemTemplate(childrenStack, new DataTemplate(() => new ChildNodeTemplate.Loader { parentValues = new object[] { rootStack, this } }.LoadDataTemplate()));

                rootStack.Children.Add(childrenStack);
                return rootStack;
            });

            return rootDataTemplate;
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Falls back to application resources, whose indexer throws KeyNotFoundException when
            // the key is missing there too.
            return Application.Current.Resources[key];
        }
    }
}
