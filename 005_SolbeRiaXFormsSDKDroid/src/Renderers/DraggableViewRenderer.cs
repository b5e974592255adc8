/*
 * Converts Android touch, click and long-click events into drag-and-drop and command calls for a
 * draggable view. OnTouchEvent records the down position and a fresh cancellation source, starts a
 * platform drag on the first move that differs from that position (when the drag mode allows it),
 * and cancels on up. Click and long click run commands attached to the ClickContainer's content.
 * In DragAfterHold mode the long click sets LongPressed and waits 800 ms. It then fires the
 * long-click command only if no drag started and no up or new down cancelled the wait.
 */
using Android.Content;
using Android.Views;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;

namespace SolbeRia.XForms.SDK.Droid.Renderers
{
    public class DraggableViewRenderer : ViewRenderer
    {
        /// <summary>
        /// Raw screen coordinates of the last down. The Y value starts as NaN, so a move before any
        /// down never counts as movement on that axis.
        /// </summary>
        private float _firstX;
        /// <summary>
        /// Set once the finger has moved since the down. While it is set, no further drag starts in
        /// this touch and the pending long-click command is skipped.
        /// </summary>
        private bool _isOutOfNearArea;
        /// <summary>
        /// A new source is created on each down, and it is cancelled on each up or on the next
        /// down.
        /// </summary>
        private CancellationTokenSource _cts;
        private float _firstY = float.NaN;
        public DraggableViewRenderer(Context context) : base(context)
        {
        }
        private async void DraggableView_LongClick(object sender, LongClickEventArgs e)
        {
            var element = Element;
            if (element is DraggableView draggable)
            {
                // The token is captured before the delay, so an up during the wait cancels this
                // long click. If no down has been seen yet, _cts is null and the command is gated
                // only by movement.
                var ct = _cts?.Token;
                if (draggable.IsDraggable && draggable.DragMode == DragMode.DragAfterHold)
                {
                    _isOutOfNearArea = false;
                    draggable.LongPressed = true;
                    // For these 800 ms LongPressed is true, which lets Move events start a drag. A
                    // drag sets _isOutOfNearArea, and that suppresses the command below.
                    await Task.Delay(800);
                }
                // When the view isn't draggable or uses another drag mode, there is no wait and
                // the command runs at once.
                TryTriggerLongClickCommand(ct);
                // Cleared whether or not the command ran, so later moves in DragAfterHold mode no
                // longer start a drag.
                draggable.LongPressed = false;
            }
        }

        private void TryTriggerLongClickCommand(System.Threading.CancellationToken? ct = null)
        {
            if (_isOutOfNearArea || (ct.HasValue && ct.Value.IsCancellationRequested))
                return;
            if (Element is DraggableView draggable && draggable.ClickContainer != null)
            {
                // The command and its parameter are read from attached properties on the click
                // container's content, not from the draggable view itself.
                var command = DraggableView.GetLongClickCommand(draggable.ClickContainer.Content);
                var commandParameter = DraggableView.GetLongClickCommandParameter(draggable.ClickContainer.Content);
                if (command != null && command.CanExecute(commandParameter))
                    command?.Execute(commandParameter);
            }
        }

        private async void DraggableView_Click(object sender, System.EventArgs e)
        {
            if (Element is DraggableView draggable && draggable.ClickContainer != null)
            {
                var command = DraggableView.GetClickCommand(draggable.ClickContainer.Content);
                var commandParameter = DraggableView.GetClickCommandParameter(draggable.ClickContainer.Content);
                if (command != null && command.CanExecute(commandParameter))
                    command?.Execute(commandParameter);
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            // Handlers are removed when the element is released and added only when the first
            // element arrives, which avoids double subscription.
            if (e.NewElement == null)
            {
                LongClick -= DraggableView_LongClick;
                Click -= DraggableView_Click;
            }

            if (e.OldElement == null && e.NewElement != null)
            {
                LongClick += DraggableView_LongClick;
                Click += DraggableView_Click;
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (Element is DraggableView draggable)
            {
                switch (e.Action)
                {
                    case MotionEventActions.Down:
                        {
                            _firstX = e.RawX;
                            _firstY = e.RawY;
                            _isOutOfNearArea = false;
                            _cts?.Cancel();
                            _cts = new CancellationTokenSource();
                            break;
                        }
                    case MotionEventActions.Move:
                        {
                            if (draggable.IsDraggable && !_isOutOfNearArea)
                            {
                                if ((draggable.LongPressed && draggable.DragMode == DragMode.DragAfterHold) ||
                                    draggable.DragMode == DragMode.Normal)
                                {
                                    // The threshold is zero, so any change at all counts. For
                                    // example, a down at (100,200) followed by a move to (100,201)
                                    // starts the drag.
                                    _isOutOfNearArea = (System.Math.Abs(e.RawX - _firstX) > 0.0f || System.Math.Abs(e.RawY - _firstY) >
                                                                                                   0.0f);
                                    if (_isOutOfNearArea)
                                    {
                                        DraggableView.NotifyIsDraggingChanged(draggable);
                                        // The dragged payload travels through this static context,
                                        // falling back to the BindingContext; the clip data passed
                                        // below is empty text.
                                        DragAndDrop.CurrentDragContext = draggable.DragContext ?? Element.BindingContext;
                                        // StartDragAndDrop exists from API 24 onward; older
                                        // versions use StartDrag with the same empty clip, default
                                        // shadow, null local state and no flags.
                                        if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
                                        {
                                            StartDragAndDrop(Android.Content.ClipData.NewPlainText("", ""),
                                                new DragShadowBuilder(this), null, 0);
                                        }
                                        else
                                        {
                                            StartDrag(Android.Content.ClipData.NewPlainText("", ""),
                                                new DragShadowBuilder(this),
                                                null, 0);
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    case MotionEventActions.Up:
                        {
                            // Lifting the finger resets movement and cancels any long click that
                            // is still waiting.
                            _isOutOfNearArea = false;
                            _cts?.Cancel();
                            break;
                        }
                }
            }
            return base.OnTouchEvent(e);
        }
    }
}
