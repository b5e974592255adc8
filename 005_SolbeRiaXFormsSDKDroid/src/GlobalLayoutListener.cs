/*
 * Decides after each layout pass whether the soft keyboard is visible. It compares the activity's
 * content view height with the visible window frame and stores the result in a static flag on
 * KeyboardService.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Util;
using System;
using Javax.Security.Auth;
using SolbeRia.XForms.SDK.Droid.Services;

namespace SolbeRia.XForms.SDK.Droid
{
    class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        readonly Activity _activity;

        View _contentView;

        public GlobalLayoutListener(Activity activity)
        {
            _activity = activity;
        }

        /// <summary>
        /// Reads _contentView, so this is valid only after OnGlobalLayout has looked that view up.
        /// </summary>
        float ConvertDPToPX(float dp)
        {
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, _contentView.Context.Resources.DisplayMetrics);
        }

        public void OnGlobalLayout()
        {
            if (_contentView == null)
            {
                _contentView = _activity.Window.FindViewById(Android.Resource.Id.Content);
            }

            Rect rect = new Rect();
            _contentView.GetWindowVisibleDisplayFrame(rect);

            int heightDiff = _contentView.Height - rect.Height();

            // More than 50dp of hidden height counts as a keyboard; at density 2 the limit is 100
            // pixels.
            double limit = Math.Round(ConvertDPToPX(50));

            Droid.Services.KeyboardService.IsKeyboardShown = heightDiff > limit;
        }
    }
}
