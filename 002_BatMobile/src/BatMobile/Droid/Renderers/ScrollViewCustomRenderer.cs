/*
 * Makes a ScrollView take part in Android nested scrolling and publishes whether a horizontal
 * scroll view is being touched. A GestureDetectorCompat, with this renderer as its listener,
 * receives each touch event. A down starts a nested scroll, and each scroll step offers its
 * distance to nested-scrolling parents. For horizontal scroll views, both the intercept path and
 * the touch path set ApplicationServices.IsScrolling true on down and false on up or cancel.
 * TabbedPageItemRenderer reads that shared flag to ignore swipes while it is set.
 */
using Android.Content;
using Android.Views;
using AndroidX.Core.View;
using BatMobile.Skeleton;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BatMobile.Droid.Renderers
{
    public class ScrollViewCustomRenderer : ScrollViewRenderer, GestureDetector.IOnGestureListener
    {
        GestureDetectorCompat gestureDetector;

        public ScrollViewCustomRenderer(Context context) : base(context)
        {
            // The view is marked for nested scrolling from construction, before any element is
            // attached.
            NestedScrollingEnabled = true;
            gestureDetector = new GestureDetectorCompat(context, this);
        }

        /// <summary>
        /// Intercepting sees a gesture even when a child goes on to handle it, so the flag is kept
        /// here as well as in OnTouchEvent.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (Element is ScrollView scrollView && scrollView.Orientation == ScrollOrientation.Horizontal)
            {
                switch (ev.Action)
                {
                    case MotionEventActions.Down:
                        ApplicationServices.IsScrolling = true;
                        break;
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        ApplicationServices.IsScrolling = false;
                        break;
                }
            }
            return base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            // Every listener method here returns false, so the detector usually reports an up as
            // unhandled, and the nested scroll started in OnDown is stopped.
            if (!gestureDetector.OnTouchEvent(ev) && ev.Action == MotionEventActions.Up)
            {
                StopNestedScroll();
            }
            if (Element is ScrollView scrollView && scrollView.Orientation == ScrollOrientation.Horizontal)
            {
                switch (ev.Action)
                {
                    case MotionEventActions.Down:
                        ApplicationServices.IsScrolling = true;
                        break;
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        ApplicationServices.IsScrolling = false;
                        break;
                }
            }

            return base.OnTouchEvent(ev);
        }

        public bool OnDown(MotionEvent e)
        {
            // Each down starts a nested scroll. Returning false tells the detector the down was
            // not consumed.
            StartNestedScroll(Android.Views.ScrollAxis.None);
            return false;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }

        public void OnLongPress(MotionEvent e)
        {
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            // The scroll step is offered to the parent before this view moves, and the int casts
            // truncate, so 2.7 px becomes 2. The following DispatchNestedScroll reports zero
            // consumed and zero unconsumed distance.
            DispatchNestedPreScroll((int)distanceX, (int)distanceY, null, null);
            DispatchNestedScroll(0, 0, 0, 0, null);
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }
    }
}
