/*
 * For the length of a gesture, asks parent views not to intercept touches, and lets them intercept
 * again when the finger lifts.
 */
using Android.Views;
using Java.Lang;

namespace BatMobile.Droid.SDK
{
    public class DroidTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {
            v.Parent?.RequestDisallowInterceptTouchEvent(true);
            switch (e.Action & MotionEventActions.Up)
            {
                case MotionEventActions.Up when (e.ActionMasked & MotionEventActions.Up) == MotionEventActions.Up:
                    v.Parent?.RequestDisallowInterceptTouchEvent(false);
                    break;
            }
            // Returning false leaves the event to the view's own handling.
            return false;
        }
    }
}
