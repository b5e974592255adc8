/*
 * Recomputes whether the view carrying this behavior accepts a drop, each time the bound
 * DragContext changes, and writes the answer to DroppableEffect's CanDrop on that view.
 * DropContext, DropAtFirst and ItemsSource are only read at that moment, so they must hold their
 * current values before DragContext changes; changing them later does not update the flag.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SolbeRia.XForms.SDK.Behaviors;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;

namespace SolbeRia.XForms.SDK.Controls.OrderableListView
{
    /// <summary>
    /// Behaviour used to add activation / deactivation behaviour to Dropping Areas
    /// </summary>
    public class ListDropAreaVisibilityBehavior : BehaviorBase<View>
    {
        /// <summary>
        /// Only this property has a change callback, so it alone triggers the drop-area update.
        /// </summary>
        public static readonly BindableProperty DragContextProperty = BindableProperty.Create(nameof(DragContext), typeof(object), typeof(ListDropAreaVisibilityBehavior), default(object), defaultBindingMode: BindingMode.OneWay, propertyChanged: OnDragContextChanged);

        /// <summary>
        /// Compared with the dragged item by reference and looked up by position in ItemsSource.
        /// </summary>
        public static readonly BindableProperty DropContextProperty = BindableProperty.Create(nameof(DropContext), typeof(object), typeof(ListDropAreaVisibilityBehavior), default(object), defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// When true and the dragged item is at index 0, the area is disabled without checking
        /// DropContext.
        /// </summary>
        public static readonly BindableProperty DropAtFirstProperty = BindableProperty.Create(nameof(DropAtFirst), typeof(bool), typeof(ListDropAreaVisibilityBehavior), false, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
                                                                                          nameof(ItemsSource),
                                                                                          typeof(IEnumerable<object>),
                                                                                          typeof(ListDropAreaVisibilityBehavior),
                                                                                          defaultValue: default(IEnumerable<object>),
                                                                                          defaultBindingMode: BindingMode.OneWay);

        public IEnumerable<object> ItemsSource
        {
            get => (IEnumerable<object>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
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

        static void OnDragContextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (ListDropAreaVisibilityBehavior)bindable;
            // Changes that arrive before the behavior is attached are ignored and are not replayed
            // on attach.
            if (behavior.AssociatedObject == null)
                return;

            // Stays true when DragContext is cleared, which re-enables the area once a drag ends.
            var canDrop = true;
            if (behavior.DragContext != null)
            {
                // IndexOf gives -1 when the item is not in ItemsSource.
                var dragIndex = behavior.ItemsSource.IndexOf(behavior.DragContext);
                if (behavior.DropAtFirst && dragIndex == 0)
                {
                    // disable first drop zone
                    canDrop = false;
                }
                else
                {
                    // grabbing itself
                    var dropIndex = behavior.ItemsSource.IndexOf(behavior.DropContext);
                    // Uses reference equality on object, not Equals.
                    if (behavior.DropContext == behavior.DragContext)
                    {
                        // Dragged item at 3 and DropContext at 2 gives 3 == 2 + 1, so the area is
                        // disabled. A DropContext missing from ItemsSource gives -1 + 1 = 0, which
                        // disables it when the dragged item is first.
                        canDrop = false;
                    }
                    else if (dragIndex == (dropIndex + 1))
                    {
                        canDrop = false;
                    }
                }
            }

            // Written on every handled change, so a previous false is reset.
            DroppableEffect.SetCanDrop(behavior.AssociatedObject, canDrop);
        }
    }
}
