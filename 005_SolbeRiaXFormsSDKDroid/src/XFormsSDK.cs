/*
 * Single entry point that starts the video player, keyboard service, Xamarin.Essentials, popups
 * and status bar helper for the given activity.
 */
using Android.App;
using Android.OS;
using Octane.Xamarin.Forms.VideoPlayer.Android;
using Rg.Plugins.Popup;
using SolbeRia.XForms.SDK.Droid.Services;
using SolbeRia.XForms.SDK.Droid.Utils;
using Xamarin.Essentials;

namespace SolbeRia.XForms.SDK.Droid
{
    public static class XFormsSDK
    {
        public static void Init(Activity activity, Bundle bundle)
        {
            FormsVideoPlayer.Init();
            // Hooks the keyboard layout listener to this activity's window; calling again with
            // another activity moves it.
            KeyboardService.Init(activity);
            Xamarin.Essentials.Platform.Init(activity, bundle);
            Popup.Init(activity);

            StatusBarHelper.Init(activity);
        }
    }
}
