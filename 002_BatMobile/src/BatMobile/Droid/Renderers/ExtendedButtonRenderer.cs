/*
 * Button renderer that adds tap, long-press and drag-start behaviour for an ExtendedButton
 * element. A click forwards to the element's tap action. In DragInvoker mode, a long click gives
 * haptic feedback, marks the element as long-pressed and runs its long-press command. It then
 * waits one second so that a finger move can start a drag. OnTouchEvent records the press position
 * and, while dragging is allowed, starts a platform drag once a move leaves the DragLimit area. If
 * no drag started, the long press is confirmed with another haptic pulse and command.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using BatMobile.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Droid.Renderers;
using SolbeRia.XForms.SDK.Utils;
using Plugin.LocalNotification.AndroidOption;
using Plugin.LocalNotification;
using Xamarin.Forms.Platform.Android;
using Xamarin.Essentials;
using Xamarin.Forms;
using Android.Content.Res;

namespace BatMobile.Droid.Renderers
{
    public class ExtendedButtonRenderer : ContentButtonRenderer
    {
        float _firstX;
        float _firstY = float.NaN;
        /// <summary>
        /// Set by OnTouchEvent and read by the long-click handler after its delay, to choose
        /// between a drag and a confirmed long press.
        /// </summary>
        bool _dragStarted;
        /// <summary>
        /// Becomes true once the finger moves past DragLimit after the press. It stops further
        /// moves in the same gesture from starting a second drag.
        /// </summary>
        bool _isOutOfNearArea;

        // DP case but unit used here is physical unit, we convert it
        readonly double DragLimit = DoubleExtension.ToPhysicalPixel(5);

        public ExtendedButtonRenderer(Context context) : base(context)
        {
        }

        async void ExtendedButton_LongClick(object sender, LongClickEventArgs e)
        {
            Xamarin.Forms.View element = Element;
            // Elements that are not an ExtendedButton get no long-press handling.
            if (element is BatMobile.SDK.Controls.Buttons.ExtendedButton draggable)
            {
                if (draggable.IsDraggable && draggable.DragMode == DragMode.DragInvoker)
                {
                    // reset drag just in case 
                    _isOutOfNearArea = false;
                    _dragStarted = false;

                    try
                    {
                        HapticFeedback.Perform(HapticFeedbackType.LongPress);
                    }
                    catch 
                    {
                        // ignored
                    }

                    draggable.LongPressed = true;

                    // Here we want hapticFeedback is rendered before awaiting
                    draggable.LongPressCommand?.Execute(draggable.LongPressCommandParameter);

                    // leave some time to draw timer
                    await Task.Delay(1000);
                }

                // Also reached at once, with no delay and no first pulse, when the button is not
                // draggable or not in DragInvoker mode.
                if (!_dragStarted)
                {
                    // if we are here we want to perform a LongCLick on draggable item
                    try
                    {
                        HapticFeedback.Perform(HapticFeedbackType.LongPress);
                    }
                    catch 
                    {
                        // ignored
                    }

                    draggable.LongPressConfirmedCommand?.Execute(draggable.LongPressConfirmedCommandParameter);
                }

                
                // Cleared after the wait. This ends the window in which a move can start a drag in
                // DragInvoker mode.
                draggable.LongPressed = false;
            }
        }

        async void ExtendedButton_Click(object sender, EventArgs e)
        {
            Xamarin.Forms.View element = Element;
            if (element is BatMobile.SDK.Controls.Buttons.ExtendedButton extendBtn)
            {
                await extendBtn.OnTappedAction();
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            // Handlers are removed when the element goes away and added only on first attach, so
            // they are not subscribed twice.
            if (e.NewElement == null)
            {
                Click -= ExtendedButton_Click;
                LongClick -= ExtendedButton_LongClick;
            }

            if (e.OldElement == null)
            {
                if (e.NewElement != null)
                {
                    Click += ExtendedButton_Click;
                    LongClick += ExtendedButton_LongClick;
                }
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            BatMobile.SDK.Controls.Buttons.ExtendedButton draggableSource = Element as BatMobile.SDK.Controls.Buttons.ExtendedButton;

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _firstX = e.RawX;
                    _firstY = e.RawY;
                    _isOutOfNearArea = false;
                    break;

                case MotionEventActions.Move:
                    // A drag can start at most once per gesture. In DragStarter mode any move can
                    // start it; in DragInvoker mode only a move during the long-press window can.
                    if (draggableSource.IsDraggable && !_isOutOfNearArea)
                    {
                        if ((draggableSource.LongPressed && draggableSource.DragMode == DragMode.DragInvoker)
                            || draggableSource.DragMode == DragMode.DragStarter)
                        {
                            // Checked per axis. If DragLimit is 15 px, a move of 16 px sideways
                            // starts the drag even with no vertical movement.
                            _isOutOfNearArea = Math.Abs(e.RawX - _firstX) > DragLimit || Math.Abs(e.RawY - _firstY) > DragLimit;

                            if (_isOutOfNearArea)
                            {
                                _dragStarted = true;

                                // Init Drag & Drop Context
                                DragAndDrop.CurrentDragContext = draggableSource.DragContext ?? Element.BindingContext;

                                // Render drag and drop message
                                if ((int)Build.VERSION.SdkInt >= 24)
                                    StartDragAndDrop(ClipData.NewPlainText(string.Empty, string.Empty), new DragShadowBuilder(this), null, 0);
                                else
#pragma warning disable CS0618 // Type or member is obsolete
                                    StartDrag(ClipData.NewPlainText(string.Empty, string.Empty), new DragShadowBuilder(this), null, 0);
#pragma warning restore CS0618 // Type or member is obsolete
                            }
                        }
                    }
                    break;

                case MotionEventActions.Up:
                    // reset drag and drop
                    _isOutOfNearArea = false;
                    // Clears the drag state so the next gesture starts fresh.
                    _dragStarted = false;
                    break;
                            }

            // Every event still reaches the base, so click and long-click detection keep working.
            return base.OnTouchEvent(e);
        }
    }
}
