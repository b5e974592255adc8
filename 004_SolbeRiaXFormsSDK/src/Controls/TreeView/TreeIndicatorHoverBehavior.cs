/*
 * Highlights a tree indicator while the current drop target is its TreeContext. On attach it
 * subscribes to the static DroppableEffect.DropContextChanged event, so every attached instance
 * hears every change. When DroppableEffect.DropContext equals TreeContext, the view animates to
 * width 2 and HoverBackgroundColor. When it stops being equal, the view animates back to width 1
 * and BackgroundColor.
 */
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Behaviors;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.TreeView
{
    public class TreeIndicatorHoverBehavior : BehaviorBase<View>
    {
        /// <summary>
        /// Set while the hover look is applied, so the indicator reverts only when it was
        /// highlighted. Without it, every drop-context change would replay the revert animation on
        /// all indicators.
        /// </summary>
        private bool _isHovered;

        public static readonly BindableProperty HoverBackgroundColorProperty =
            BindableProperty.Create(nameof(HoverBackgroundColor), typeof(Color), typeof(TreeIndicatorHoverBehavior), Color.Transparent,
                BindingMode.TwoWay);

        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(TreeIndicatorHoverBehavior), Color.Transparent,
                BindingMode.TwoWay);

        public static readonly BindableProperty TreeContextProperty =
            BindableProperty.Create(nameof(TreeContext), typeof(object), typeof(TreeIndicatorHoverBehavior), default(object),
                BindingMode.TwoWay);

        public Color HoverBackgroundColor
        {
            get => (Color)GetValue(HoverBackgroundColorProperty);
            set => SetValue(HoverBackgroundColorProperty, value);
        }

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public object TreeContext
        {
            get => GetValue(TreeContextProperty);
            set => SetValue(TreeContextProperty, value);
        }

        private void DroppableEffect_DropContextChanged(object sender, System.EventArgs e)
        {
            if (AssociatedObject == null)
                return;

            // An indicator without a TreeContext never reacts.
            if (TreeContext != null)
            {
                // Both sides are typed object, so this is reference equality.
                if (DroppableEffect.DropContext == TreeContext)
                {
                    // Entering again while already hovered replays the same 150 ms animation.
                    _isHovered = true;

                    var action = new SizeAndColorAction
                    {
                        TargetObject = AssociatedObject,
                        Duration = 150,
                        FinalWidth = 2,
                        FinalColor = HoverBackgroundColor
                    };
                    action.Execute(AssociatedObject, true);
                }
                else
                {
                    // Reverts once on leaving, then ignores further changes until hovered again.
                    if (_isHovered)
                    {
                        _isHovered = false;
                        var action = new SizeAndColorAction
                        {
                            TargetObject = AssociatedObject,
                            Duration = 150,
                            FinalWidth = 1,
                            FinalColor = BackgroundColor
                        };
                        action.Execute(AssociatedObject, true);
                    }
                }
            }
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            // The static event keeps a reference to this handler until it is removed in
            // OnDetachingFrom.
            DroppableEffect.DropContextChanged += DroppableEffect_DropContextChanged;
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            // Unsubscribing first stops changes reaching a detached behavior whose
            // AssociatedObject is being cleared.
            DroppableEffect.DropContextChanged -= DroppableEffect_DropContextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
