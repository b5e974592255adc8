/*
 * Makes a Xamarin.Forms element a drop target on Android by turning native drag events into the
 * commands and actions set through the shared DroppableEffect attached properties. The native Drag
 * handler is hooked lazily from PropertyChanged and removed in OnDetached. Entering a view that
 * CanDrop sets the global drop context and runs the activated action. Leaving or dropping undoes
 * that, and a drop also runs DropCommand with a DroppableEffectArgs. Entering a target can also
 * start a delayed long-drag-over notification, whose CancellationTokenSource is replaced or
 * cancelled by later Entered, Exited or Drop events.
 */
using Android.Views;
using SolbeRia.XForms.SDK.Animations;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DroppableEffectProperties = SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect;

namespace SolbeRia.XForms.SDK.Droid.Effects
{
    public class DroppableEffect : Xamarin.Forms.Platform.Android.PlatformEffect, IDroppableEffectDispatcher
    {
        /// <summary>
        /// Static, so it is shared by every DroppableEffect instance: set on Started and cleared on
        /// Ended and Drop.
        /// </summary>
        private static DragEvent _currentStartingDragEvent = null;
        private bool _dragInit;
        /// <summary>
        /// Guards the pending long-drag-over notification. Only the newest source is kept, so
        /// cancelling it makes the most recent pending notification skip its command.
        /// </summary>
        private CancellationTokenSource _cts;

        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_dragInit)
            {
                if (Element is VisualElement element)
                {
                    if (element.GetRenderer() is global::Android.Views.View nativeView)
                    {
                        nativeView.Drag += ViewRenderer_Drag;
                        _dragInit = true;
                    }
                }
            }
        }

        protected override void OnAttached()
        {
            Element.PropertyChanged += Element_PropertyChanged;
        }

        protected override void OnDetached()
        {
            Element.PropertyChanged -= Element_PropertyChanged;
            // The native handler can be removed only while the renderer is still an Android View.
            if (Element is VisualElement element)
            {
                if (element.GetRenderer() is global::Android.Views.View nativeView)
                {
                    nativeView.Drag -= ViewRenderer_Drag;
                }
            }
        }

        private void ViewRenderer_Drag(object sender, global::Android.Views.View.DragEventArgs e)
        {
            if (Element is VisualElement element)
            {
                var eventData = e.Event;

                // Read once per event. CanDrop gates only the Entered, Exited and Drop branches;
                // Ended, Started and Location run regardless.
                var dropPossible = DroppableEffectProperties.GetCanDrop(element);

                switch (eventData.Action)
                {
                    case DragAction.Ended:
                        {
                            e.Handled = true;
                            _currentStartingDragEvent = null;
                            // Ended reaches every view that accepted Started, so each drop target
                            // clears the dragging state here by passing null.
                            DraggableView.NotifyIsDraggingChanged(null);
                            break;
                        }
                    case DragAction.Started:
                        {
                            e.Handled = true;
                            _currentStartingDragEvent = eventData;
                            break;
                        }
                    case DragAction.Location:
                        {
                            var cmd = DroppableEffectProperties.GetDragMovedCommand(element);
                            // Location is not marked handled. The position is converted with
                            // ToVirtualPixel before being passed as a Point.
                            cmd?.Execute(new Point(eventData.GetX().ToVirtualPixel(), eventData.GetY().ToVirtualPixel()));
                            break;
                        }
                    case DragAction.Entered:
                        {
                            if (dropPossible)
                            {
                                // Check if we need to define the TargetParent as the drop context
                                var targetParent = DroppableEffectProperties.GetTargetParent(element);
                                if (element.BindingContext is INode node)
                                {
                                    // With TargetParent true the node's parent becomes the drop
                                    // context, otherwise the node itself. Views whose
                                    // BindingContext is not an INode leave the drop context
                                    // untouched.
                                    DroppableEffectProperties.SetDropContext(targetParent ? node.Parent : node);
                                }

                                var activatedAction = DroppableEffectProperties.GetActivatedAction(element);
                                activatedAction?.Execute(element, true);

                                if (DroppableEffectProperties.GetLongDragOverCommand(element) != null)
                                {
                                    // Cancelling any earlier timer before starting a new one means
                                    // re-entering restarts the delay instead of firing twice. The
                                    // task is not awaited, so the drag handler returns at once.
                                    _cts?.Cancel();
                                    _cts = new CancellationTokenSource();
                                    NotifyLongDragOverAfterDelay(_cts.Token);
                                }
                            }
                            break;
                        }
                    case DragAction.Exited:
                        {
                            _cts?.Cancel();
                            if (dropPossible)
                            {
                                var deactivatedAction = DroppableEffectProperties.GetDeactivatedAction(element);
                                deactivatedAction?.Execute(element, true);
                            }
                            _cts?.Cancel();
                            var cmd = DroppableEffectProperties.GetDragLeftCommand(element);
                            cmd?.Execute(null);
                            // DragLeftCommand and clearing the drop context run even when CanDrop
                            // is false.
                            DroppableEffectProperties.SetDropContext(null);
                            break;
                        }
                    case DragAction.Drop:
                        {
                            e.Handled = true;
                            _cts?.Cancel();
                            if (dropPossible)
                            {
                                var cmd = DroppableEffectProperties.GetDropCommand(element);
                                if (cmd != null)
                                {
                                    var parameter = DroppableEffectProperties.GetDropCommandParameter(element);
                                    // The args carry this effect, the current DragAndDrop context,
                                    // the drop point in virtual pixels and the bound parameter.
                                    var args = new DroppableEffectArgs(this, DragAndDrop.CurrentDragContext, new Point(eventData.GetX().ToVirtualPixel(), eventData.GetY().ToVirtualPixel()), parameter);
                                    cmd?.Execute(args);
                                }

                                // Drop undoes the Entered activation itself by running the
                                // deactivated action.
                                var deactivatedAction = DroppableEffectProperties.GetDeactivatedAction(element);
                                deactivatedAction?.Execute(element, true);
                            }
                            DroppableEffectProperties.SetDropContext(null);
                            _currentStartingDragEvent = null;
                            break;
                        }
                }
            }
        }

        async Task NotifyLongDragOverAfterDelay(CancellationToken ct)
        {
            if (this.Element is VisualElement ve)
            {
                // Task.Delay gets no token, so the full delay always elapses. Cancellation is
                // checked only afterwards, and a cancelled timer returns without running the
                // command.
                await Task.Delay(DroppableEffectProperties.GetLongDragOverDelay(ve));
                if (ct.IsCancellationRequested)
                {
                    return;
                }

                // Command and parameter are read after the delay, so the current bindings are
                // used. The point is Point.Zero because no drag position is available here.
                var cmd = DroppableEffectProperties.GetLongDragOverCommand(ve);
                var parameter = DroppableEffectProperties.GetLongDragOverCommandParameter(ve);
                cmd?.Execute(new DroppableEffectArgs(this, DragAndDrop.CurrentDragContext, Point.Zero, parameter));
            }
        }
    }
}
