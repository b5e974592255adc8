/*
 * On each global layout pass, compares the content view's height with the visible window frame. A
 * gap larger than 50 dp counts as the soft keyboard being shown and is stored in
 * KeyboardService.IsKeyboardShown.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;
using System;
using Xamarin.Essentials;

namespace BatMobile.Droid.SDK
{
    internal class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private readonly Activity _activity;
        private View _contentView;

        public GlobalLayoutListener(Activity activity)
        {
            _activity = activity;
        }

        private float ConvertDPToPX(float dp)
        {
            return global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, dp,
                _contentView.Context.Resources.DisplayMetrics);
        }

        public void OnGlobalLayout()
        {
            if (_contentView is null)
            {
                // Found on the first layout pass and cached; ConvertDPToPX reads its display
                // metrics, so this lookup must come first.
                _contentView = _activity.Window.FindViewById<View>(Android.Resource.Id.Content);
            }

            Rect r = new();
            _contentView.GetWindowVisibleDisplayFrame(r);

            int heightDiff = _contentView.Height - r.Height();

            // At density 3, 50 dp is 150 px, so the keyboard counts as shown once more than 150 px
            // are hidden.
            double marginOfError = System.Math.Round(ConvertDPToPX(50));

            KeyboardService.IsKeyboardShown = (heightDiff > marginOfError) ? true : false;
        }
    }
}
