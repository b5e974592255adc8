/*
 * Opens the system's app details settings screen for this app, from which the user can change its
 * permissions.
 */
using Android.Content;
using Android.Net;
using BatMobile.SDK.Utils;
using Xamarin.Essentials;

namespace BatMobile.Droid.SDK
{
    public class SystemSettingsService : ISystemSettingsService
    {
        public void OpenSystemSettings()
        {
            var activity = Xamarin.Essentials.Platform.CurrentActivity;

            var intent = new Intent();
            intent.SetAction(Android.Provider.Settings.ActionApplicationDetailsSettings);
            intent.AddCategory(Intent.CategoryDefault);
            intent.SetData(Android.Net.Uri.Parse("package:" + Xamarin.Essentials.Platform.AppContext.PackageName));
            // NoHistory and ExcludeFromRecents keep the settings screen out of the back stack and
            // the recents list.
            var flags = ActivityFlags.NoHistory | ActivityFlags.ExcludeFromRecents | ActivityFlags.NewTask;
            intent.SetFlags(flags);

            activity.StartActivity(intent);
        }
    }
}
