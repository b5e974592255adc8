/*
 * Hosts the Xamarin.Forms app on Android. OnCreate sets theme and layout resources, initializes
 * the Forms runtime and plugins, creates the download notification channel, starts App Center,
 * sets the app language from the device locale and only then loads App. Notification taps reach
 * the local notification plugin from the launching intent and from later intents through
 * OnNewIntent. After each resume, a "resourceUrl" extra, of the kind OpenUrlActivity adds, is
 * turned into a navigator and launched through AppViewModel.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Plugin.LocalNotification.AndroidOption;
using BatMobile.ResourceNavigation;
using SelmeRia.Droid;
using SolbeRia.XForms.SDK.Droid;
using System;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Exception = System.Exception;
using SelmeRia;

namespace BatMobile.Droid
{
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Theme and tab/toolbar layouts are set before base.OnCreate so the Forms activity
            // builds its views with them.
            SetTheme(Resource.Style.MyTheme);
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            // Experimental flags must be set before Forms.Init or the flagged features stay
            // unavailable.
            Forms.SetFlags("CollectionView_Experimental", "Shapes_Experimental");
            global::Xamarin.Forms.Forms.Init(this, bundle);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            Rg.Plugins.Popup.Popup.Init(this);
            Global.Init(this);
            Lormevik.InitalizeEngine(this);
            OxyPlot.Xamarin.Forms.Platform.Android.PlotViewRenderer.Init();
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            SDK.KeyboardService.Init(this);
            SDK.Downloader.Init();
            Octane.Xamarin.Forms.VideoPlayer.Android.FormsVideoPlayer.Init();
            SolbeRia.XForms.SDK.Droid.XFormsSDK.Init(this, bundle);
            Platform.Init(this, bundle);
            // The notification plugin needs this activity before channels are created or taps are
            // reported.
            Plugin.LocalNotification.LocalNotificationCenter.MainActivity = this;
            CreateNotificationChannels();

            // The App Center key is read from app settings for the Android platform, enabling
            // analytics and crash reporting.
            AppCenter.Start(AppSettingsManager.Settings[AppSetting.AppCenter, Device.Android], typeof(Analytics), typeof(Crashes));

            // The language is set before LoadApplication so the first pages are translated with
            // it.
            InitializeCurrentCultureInfo();

            LoadApplication(new App());

            // Covers a cold start caused by tapping a notification, where the tap data arrives in
            // the launching intent.
            Plugin.LocalNotification.LocalNotificationCenter.NotifyNotificationTapped(Intent);
        }

        /// <summary>
        /// The channel id is the one DownloadService uses, so download notifications show silently
        /// with a badge.
        /// </summary>
        protected void CreateNotificationChannels()
        {
            Plugin.LocalNotification.LocalNotificationCenter.CreateNotificationChannel(new NotificationChannelRequest
            {
                Id = Services.DownloadService.DownloadNotificationChannelId,
                EnableSound = false,
                ShowBadge = true
            });
        }

        /// <summary>
        /// Android reports locales like "ms_MY"; the underscore becomes a hyphen and
        /// AndroidToDotnetLanguage maps it, giving "ms". A CultureNotFoundException is ignored,
        /// leaving the translator's language unchanged.
        /// </summary>
        protected void InitializeCurrentCultureInfo()
        {
            try
            {
                var appLanguage = BatMobile.SDK.Loc.Translator.DEFAULT_LANGUAGE;
                var currentLanguage = Java.Util.Locale.Default;

                //This is needed for languages with regions defined as "ms-BN" or "ms-MY" that needs to be set as "ms"
                BatMobile.SDK.Loc.Translator.SetLanguage(
                    new BatMobile.SDK.Utils.PlatformCulture(
                        AndroidToDotnetLanguage(currentLanguage.ToString().Replace("_", "-"))));
            }
            catch (System.Globalization.CultureNotFoundException)
            {
            }
        }

        /// <summary>
        /// Modified ohh Xamarin.Forms.Platform.Droid.AndroidCultureInfoHelpers.AndroidToDotnetLanguage
        /// </summary>
        protected string AndroidToDotnetLanguage(string androidLanguage)
        {
            string dotnetLanguage = androidLanguage;
            // Only the listed codes are rewritten, e.g. "in-ID" becomes "id-ID"; any other value
            // such as "en-US" is returned as is.
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    dotnetLanguage = "ms";
                    break;

                case "in-ID":
                    dotnetLanguage = "id-ID";
                    break;

                case "gsw-CH":
                    // .NET 5 has replaced gsw with de-CH
                    dotnetLanguage = "de-CH";
                    break;
            }
            return dotnetLanguage;
        }

        protected override void OnNewIntent(Intent intent)
        {
            Plugin.LocalNotification.LocalNotificationCenter.NotifyNotificationTapped(intent);

            base.OnNewIntent(intent);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();

            // Intents without extras carry no link to open.
            if (Intent.Extras != null)
            {
                var url = Intent.Extras.GetString("resourceUrl");

                if (!string.IsNullOrEmpty(url))
                {
                    //BC12-372 - must remove extra to prevent calling at makeup => rotate event when reopened from background
                    Intent.RemoveExtra("resourceUrl");

                    // The URL is split into two parts that together select the navigator to
                    // launch.
                    var data = BatMobile.ResourceNavigation.Navigators.ResourceNavigatorHelper.GetDataFromUrl(new System.Uri(url));
                    var navigator = BatMobile.ResourceNavigation.Navigators.ResourceNavigatorHelper.GetNavigatorFromData(data.Item1, data.Item2);
                    AppViewModel.Instance.LaunchNavigation(navigator);
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding lets Xamarin.Essentials complete its pending permission requests.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // An open popup gets the back press first; the callback runs default handling only
            // when the plugin passes it on.
            Rg.Plugins.Popup.Popup.SendBackPressed(() => base.OnBackPressed());
        }
    }
}
