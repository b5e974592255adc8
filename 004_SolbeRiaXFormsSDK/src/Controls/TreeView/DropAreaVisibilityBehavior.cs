/*
 * Shows or hides a drop area in a tree view during drag and drop. It does this by animating a
 * view's height and setting the DroppableEffect can-drop flag on the attached view. A change of
 * Show applies its value directly. A change of DragContext first works out whether the dragged
 * node may land at DropContext, where DropAtFirst picks between placing it as the first child of
 * DropContext or right after it. On attach the area starts in the state Show gives, and neither
 * change handler acts before then.
 */
using Xamarin.Forms;
using System.Linq;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Behaviors;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;

namespace SolbeRia.XForms.SDK.Controls.TreeView
{
    public class DropAreaVisibilityBehavior : BehaviorBase<View>
    {
        /// <summary>
        /// When set to a node, the handler casts both DragContext and DropContext to INode, so both
        /// are expected to hold INode values then. Null means no drag is in progress.
        /// </summary>
        public static readonly BindableProperty DragContextProperty =
            BindableProperty.Create(nameof(DragContext), typeof(object), typeof(DropAreaVisibilityBehavior), default(object),
                BindingMode.TwoWay, propertyChanged: OnDragContextChanged);

        public static readonly BindableProperty DropContextProperty =
            BindableProperty.Create(nameof(DropContext), typeof(object), typeof(DropAreaVisibilityBehavior), default(object),
                BindingMode.TwoWay);

        public static readonly BindableProperty DropAtFirstProperty =
            BindableProperty.Create(nameof(DropAtFirst), typeof(bool), typeof(DropAreaVisibilityBehavior), false,
                BindingMode.TwoWay);

        /// <summary>
        /// The default false keeps the area collapsed and not droppable until it is shown.
        /// </summary>
        public static readonly BindableProperty ShowProperty =
            BindableProperty.Create(nameof(Show), typeof(bool), typeof(DropAreaVisibilityBehavior), false,
                BindingMode.TwoWay, propertyChanged: OnShowChanged);

        public static readonly BindableProperty AnimationTargetProperty =
            BindableProperty.Create(nameof(AnimationTarget), typeof(View), typeof(DropAreaVisibilityBehavior), default(View),
                BindingMode.TwoWay);

        /// <summary>
        /// Height the area animates to when visible; it collapses to 0 otherwise.
        /// </summary>
        public static readonly BindableProperty VisibleHeightRequestProperty =
            BindableProperty.Create(nameof(VisibleHeightRequest), typeof(double), typeof(DropAreaVisibilityBehavior), 10.0,
                BindingMode.TwoWay);

        public double VisibleHeightRequest
        {
            get => (double)GetValue(VisibleHeightRequestProperty);
            set => SetValue(VisibleHeightRequestProperty, value);
        }

        public View AnimationTarget
        {
            // Falls back to the attached view when unset, so by default the behavior resizes its
            // own view.
            get => (View)GetValue(AnimationTargetProperty) ?? AssociatedObject;
            set => SetValue(AnimationTargetProperty, value);
        }

        public bool Show
        {
            get => (bool)GetValue(ShowProperty);
            set => SetValue(ShowProperty, value);
        }

        public object DragContext
        {
            get => GetValue(DragContextProperty);
            set => SetValue(DragContextProperty, value);
        }

        public object DropContext
        {
            get => GetValue(DropContextProperty);
            set => SetValue(DropContextProperty, value);
        }

        public bool DropAtFirst
        {
            get => (bool)GetValue(DropAtFirstProperty);
            set => SetValue(DropAtFirstProperty, value);
        }

        private static void OnShowChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (DropAreaVisibilityBehavior)bindable;

            if (self.AssociatedObject == null)
                return;

            // Show already holds newValue here, so the flag and the animation agree.
            DroppableEffect.SetCanDrop(self.AssociatedObject, self.Show);
            self.SetDropAreaVisibility((bool)newValue);
        }

        private static void OnDragContextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (DropAreaVisibilityBehavior)bindable;

            if (self.AssociatedObject == null)
                return;

            var canDrop = true;

            if (self.DragContext != null)
            {
                var dragContext = (INode)self.DragContext;
                var dropContext = (INode)self.DropContext;
                // Positions among siblings; a node without a parent gets -1.
                var dragContextIndex = dragContext.Parent?.IndexOf(dragContext) ?? -1;
                var dropContextIndex = dropContext.Parent?.IndexOf(dropContext) ?? -1;

                // Dropping as first child of its own parent, when the node already is that first
                // child, would leave it where it is.
                if (self.DropAtFirst && self.DropContext == dragContext.Parent &&
                    dragContext.Parent.Items.IndexOf(dragContext) == 0)
                {
                    canDrop = false;
                }
                else if (!self.DropAtFirst && self.DropContext == dragContext)
                {
                    canDrop = false;
                }
                else if (!self.DropAtFirst && dragContext.Parent == dropContext.Parent &&
                         dragContextIndex == dropContextIndex + 1)
                {
                    canDrop = false;
                }
                else if (dragContext is ITree tree &&
                         (tree.GetChildren(false).Contains(dropContext) ||
                          dropContext == dragContext && self.DropAtFirst))
                {
                    canDrop = false;
                }
            }
            else
            {
                // With no drag in progress, the area follows Show.
                canDrop = self.Show;
            }

            DroppableEffect.SetCanDrop(self.AssociatedObject, canDrop);
            self.SetDropAreaVisibility(canDrop);
        }

        /// <summary>
        /// Runs a 150 ms height animation on AnimationTarget toward VisibleHeightRequest when
        /// shown, or toward 0 when hidden.
        /// </summary>
        private void SetDropAreaVisibility(bool show)
        {
            var action = new SizeAndColorAction
            {
                TargetObject = AnimationTarget,
                Duration = 150,
                FinalHeight = show ? VisibleHeightRequest : 0
            };
            action.Execute(AnimationTarget, true);
        }

        /// <summary>
        /// Sets the initial state, since Show may have been set before attaching, when its change
        /// handler returned early.
        /// </summary>
        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            DroppableEffect.SetCanDrop(bindable, Show);
            SetDropAreaVisibility(Show);
        }
    }
}
