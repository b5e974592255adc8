/*
 * Turns on nested scrolling for the native list of each ListView it renders, so scroll distances
 * can be shared with a scrolling parent. Any exception raised while doing so is logged as
 * information instead of being rethrown.
 */
using System;
using Android.Content;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms.Platform.Android;

namespace BatMobile.Droid.Renderers {
    public class ListViewCustomRenderer : ListViewRenderer {
        public ListViewCustomRenderer(Context context) : base (context) {

        }
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.ListView> e) {
            base.OnElementChanged(e);
            try {
                // The cast lets the pattern compare the SDK level as a number. The flag is set
                // only from API level 21, where views gained NestedScrollingEnabled.
                if ((int)Android.OS.Build.VERSION.SdkInt is >= 21) {
                    Control.NestedScrollingEnabled = true;
                }
            }
            catch (Exception ex) {

                SolbeRia.XForms.SDK.Utils.DebugHelper.ConsoleTrace(ex.Message, DebugHelper.TraceType.Information);
            }
        }
    }
}
