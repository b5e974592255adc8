/*
 * Scroll view renderer that passes every touch to a GestureDetector backed by a custom
 * GestureListener. Swipes from the listener go to the element's OnSwipeChanged, while the scroll
 * view keeps receiving the same touches.
 */
using Android.Content;
using Android.Views;
using SolbeRia.XForms.SDK.Controls.Interactive;
using System;
using Xamarin.Forms.Platform.Android;

namespace SolbeRia.XForms.SDK.Droid.Renderers
{
    public class InteractiveScrollViewRenderer : ScrollViewRenderer
    {
        private readonly GestureDetector _detector;
        private readonly GestureListener _listener;

        public InteractiveScrollViewRenderer(Context context) : base(context)
        {
            _listener = new GestureListener();
            _detector = new GestureDetector(context, _listener);
        }

        /// <summary>
        /// A direct cast, so the element must be an InteractiveScrollView, or this throws.
        /// </summary>
        private void HandleOnSwipe(object sender, SwipeEventArgs e)
        {
            ((InteractiveScrollView)Element).OnSwipeChanged(e);
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
            {
                _listener.OnSwipe -= HandleOnSwipe;
            }

            // The swipe handler is attached once, when the first element is set, and removed when
            // the element is released.
            if (e.OldElement == null)
            {
                _listener.OnSwipe += HandleOnSwipe;
            }
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            try
            {
                if (_detector != null)
                {
                    _detector.OnTouchEvent(e);
                    // Base dispatch still runs so children and scrolling get the event. Its result
                    // is discarded and true is returned, so the rest of the gesture keeps reaching
                    // this view.
                    base.DispatchTouchEvent(e);
                    return true;
                }
                else
                {
                    return base.DispatchTouchEvent(e);
                }
            }
            //fix issue: object has been already disposed
            catch (ObjectDisposedException ex) { return true; }
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            try
            {
                // True is returned only while a detector exists. The detector already saw this
                // event in DispatchTouchEvent.
                base.OnTouchEvent(ev);
                // The detector already receives this event in DispatchTouchEvent.
                return _detector != null;
            }
            //fix issue: object has been already disposed
            catch (ObjectDisposedException ex) { return false; }
        }
    }
}
