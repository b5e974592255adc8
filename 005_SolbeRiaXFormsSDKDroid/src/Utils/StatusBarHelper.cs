/*
 * Reads the system navigation bar and status bar heights from Android dimension resources,
 * converted to device-independent units, using an activity stored statically by Init.
 */
using Android.App;
using SolbeRia.XForms.SDK.Utils;
using System;

namespace SolbeRia.XForms.SDK.Droid.Utils
{
    public class StatusBarHelper : IStatusBar
    {
        public static Activity Activity { get; set; }

        public static void Init(Activity activity)
        {
            Activity = activity;
        }

        public float GetSoftButtonsBarHeight()
        {
            try
            {
                // GetIdentifier returns 0 when the resource doesn't exist, which leads to the 0
                // returned at the end.
                var id = Activity.Resources.GetIdentifier("navigation_bar_height", "dimen", "android");
                if (id > 0)
                {
                    // Pixels are divided by density; for example, 144 px at density 3.0 gives 48.
                    var o = Activity.Resources.GetDimensionPixelSize(id) / Activity.Resources.DisplayMetrics.Density;
                    return o;
                }
            }
            catch (Exception)
            {
            }

            // Any exception, such as a null Activity before Init, is swallowed and reported as
            // height 0.
            return 0;
        }

        public float GetStatusBarHeight()
        {
            try
            {
                var id = Activity.Resources.GetIdentifier("status_bar_height", "dimen", "android");
                if (id > 0)
                {
                    var o = Activity.Resources.GetDimensionPixelSize(id) / Activity.Resources.DisplayMetrics.Density;
                    return o;
                }
            }
            catch (Exception)
            {
            }

            return 0;
        }
    }
}
