/*
 * Turns Android gesture-detector callbacks into two events with Xamarin.Forms types. A single tap
 * raises OnTapped with the touch point, and a fling that travels far enough on either axis raises
 * OnSwipe with a direction and the start point. The other callbacks pass straight to the base
 * listener, and each override returns the base result, so subscribing adds notifications without
 * changing how gestures are handled.
 */
using System;
using Android.Content;
using Android.Views;
using SolbeRia.XForms.SDK.Controls.Interactive;
using AView = Android.Views.View;

namespace SolbeRia.XForms.SDK.Droid
{
    public class GestureListener : GestureDetector.SimpleOnGestureListener
    {
        #region Public Events

        public System.EventHandler<SwipeEventArgs> OnSwipe;

        public System.EventHandler<PointEventArgs> OnTapped;

        #endregion Public Events

        #region Private methods

        /// <summary>
        /// deltaX is start minus end, so a positive value means the finger moved toward smaller X,
        /// which is left.
        /// </summary>
        private Xamarin.Forms.SwipeDirection GetHorizontalDirection(float deltaX)
        {
            if (deltaX > 0)
            {
                return Xamarin.Forms.SwipeDirection.Left;
            }

            return Xamarin.Forms.SwipeDirection.Right;
        }

        /// <summary>
        /// Uses the same sign rule as the horizontal case: Y grows downward, so a positive deltaY
        /// means the finger moved up.
        /// </summary>
        private Xamarin.Forms.SwipeDirection GetVerticalDirection(float deltaY)
        {
            if (deltaY > 0)
            {
                return Xamarin.Forms.SwipeDirection.Up;
            }

            return Xamarin.Forms.SwipeDirection.Down;
        }

        #endregion Private methods

        #region Public methods

        public override void OnLongPress(MotionEvent e)
        {
            base.OnLongPress(e);
        }

        public override bool OnDoubleTap(MotionEvent e)
        {
            return base.OnDoubleTap(e);
        }

        public override bool OnDoubleTapEvent(MotionEvent e)
        {
            return base.OnDoubleTapEvent(e);
        }

        public override bool OnSingleTapUp(MotionEvent e)
        {
            OnTapped?.Invoke(this, new PointEventArgs(new Xamarin.Forms.Point(e.GetX(), e.GetY())));

            return base.OnSingleTapUp(e);
        }

        public override bool OnDown(MotionEvent e)
        {
            return base.OnDown(e);
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // Both events are needed to measure the fling; if either is null, no swipe is raised.
            if (e1 != null && e2 != null)
            {
                // The distance threshold is in the same units as GetX and GetY, and velocity is
                // not checked.
                float SWIPE_MIN_DISTANCE = 100;

                var deltaX = e1.GetX() - e2.GetX();
                var deltaY = e1.GetY() - e2.GetY();

                var isHorizontal = System.Math.Abs(deltaX) >= SWIPE_MIN_DISTANCE;
                var isVertical = System.Math.Abs(deltaY) >= SWIPE_MIN_DISTANCE;
                if (isHorizontal || isVertical)
                {
                    // The two axes combine with a bitwise OR. From (300,500) to (150,350) both
                    // deltas are 150, giving Left | Up. From (300,500) to (150,480) gives Left
                    // only, because 20 < 100. Zero is the empty starting value when only the
                    // vertical axis passes.
                    Xamarin.Forms.SwipeDirection Direction = isHorizontal ? GetHorizontalDirection(deltaX) : 0;

                    Direction = isVertical ? (Direction | GetVerticalDirection(deltaY)) : Direction;

                    // The reported point is where the gesture began, not where it ended.
                    OnSwipe?.Invoke(this, new SwipeEventArgs(new Xamarin.Forms.Point(e1.GetX(), e1.GetY()), Direction));
                }
            }
            return base.OnFling(e1, e2, velocityX, velocityY);
        }

        public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return base.OnScroll(e1, e2, distanceX, distanceY);
        }

        public override void OnShowPress(MotionEvent e)
        {
            base.OnShowPress(e);
        }

        public override bool OnSingleTapConfirmed(MotionEvent e)
        {
            return base.OnSingleTapConfirmed(e);
        }

        #endregion Public methods
    }
}
