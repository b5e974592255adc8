/*
 * Turns horizontal swipes over a TabbedPageItem into calls to its OnSwipeChanged. Every touch
 * reaching the view passes through DispatchTouchEvent, which feeds the gesture detector before
 * normal dispatch. While the detector exists, that method claims the event, so the detector sees
 * the whole gesture even when a child handles it. Left and right swipes are ignored while
 * ApplicationServices.IsScrolling is set by a horizontal ScrollView.
 */
using System;

using Xamarin.Forms;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using BatMobile.SDK.Controls.TabbedView;
using SolbeRia.XForms.SDK.Droid;
using Android.Views;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.Interactive;

namespace BatMobile.Droid.Renderers
{
    public class TabbedPageItemRenderer : ViewRenderer
    {
        readonly GestureListener _listener;
        readonly GestureDetector _detector;

        public TabbedPageItemRenderer(Context context) : base(context)
        {

            this._listener = new GestureListener();
            this._detector = new GestureDetector(context, this._listener);

            // The swipe handler is attached through a WeakEventHandler wrapper instead of
            // directly.
            this._listener.OnSwipe += new WeakEventHandler<SwipeEventArgs>(HandleOnSwipe).Handler;
        }

        private void HandleOnSwipe(object sender, SwipeEventArgs e)
        {
            // Up and down swipes are dropped and only left or right reach the element.
            if (e.Direction.Equals(SwipeDirection.Right) || e.Direction.Equals(SwipeDirection.Left))
            {
                // The element is cast directly to TabbedPageItem, so attaching any other element
                // type throws InvalidCastException on a swipe.
                if (!Skeleton.ApplicationServices.IsScrolling)
                {
                    ((TabbedPageItem)this.Element).OnSwipeChanged(e);
                }
            }

        }
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (_detector != null)
            {
                _detector.OnTouchEvent(ev);
                base.DispatchTouchEvent(ev);
                // Returning true keeps the rest of the gesture coming to this view, whatever the
                // children return from base dispatch.
                return true;
            }
            else
                return base.DispatchTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            base.OnTouchEvent(ev);
            // The detector already receives this event in DispatchTouchEvent.
            return _detector != null;

        }
    }
}
