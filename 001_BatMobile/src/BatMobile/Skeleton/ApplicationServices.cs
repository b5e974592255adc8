/*
 * Holds the app-wide state that other code reads and writes through static properties: the
 * session, server metadata, connection, serializer, message service and UI flags. It also offers
 * shared actions for scanning codes, release notes, the contact popup and the store page. The
 * static constructor runs once, before the class is first used. It starts the connectivity service
 * and registers the callbacks that fetch and track release notes. It then builds the scan and demo
 * commands. ScanQRCode turns a scanned URL into a resource type and parameters, builds a navigator
 * from them and hands it to the app view model.
 */
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.SDK.Controls.Notification;
using BatMobile.ResourceNavigation;
using BatMobile.ResourceNavigation.Navigators;
using BatMobile.SDK.Loc;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.ReleaseNotes;
using BatMobile.Skeleton.Save;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Controls.ReleaseNotes;
using BatMobile.Skeleton.Synchronization;
using Xamarin.Essentials;
using Xamarin.Forms;
using BatMobile.Demo;
using BatMobile.Services;
using BatMobile.Utils;
using BatMobile.SDK.Utils;

namespace BatMobile.Skeleton
{
    public static class ApplicationServices
    {
        internal static ISerializerProvider SerializerProvider
        {
            get;
            set;
        }

        public static string AppName
        {
            get;
            set;
        }

        public static IUserConnection UserConnection
        {
            get;
            set;
        }

        public static Session Session
        {
            get;
            set;
        }

        /// <summary>
        /// The signed-in user's settings.
        /// </summary>
        public static Users.UserSettings UserSettings => Session?.UserSettings;

        public static ServerMetadata ServerMetadata
        {
            get;
            set;
        }

        /// <summary>
        /// Created when the type is initialized, so the demo popup command built in the static
        /// constructor always has a helper to call.
        /// </summary>
        public static DemoHelper DemoHelper { get; set; } = new DemoHelper();

        public static IMessageService Messager { get; set; }

        public static ConnectivityService ConnectionHelper { get; set; } = new ConnectivityService();

        public static bool IsTakingPhoto { get; set; }

        public static bool IsAnnotating { get; set; }

        public static bool IsScrolling { get; set; }

        public static ExternalImageViewerService ExternalImageViewerService { get; set; } = new ExternalImageViewerService();

        public static MutexAsyncCommand ScanCodeCommand { get; set; }

        /// <summary>
        /// Can run only when the current session is a demo session; with no session the check gives
        /// false.
        /// </summary>
        public static MutexAsyncCommand OpenDemoIntroPopupCommand { get; private set; }

        /// <summary>
        /// A fixed UTC date of 2 February, year 2; being static readonly, every read returns the
        /// same value, so equality checks against it stay consistent.
        /// </summary>
        public static readonly DateTime NO_DATE_SELECTED = new DateTime(02, 02, 02, 0, 0, 0, DateTimeKind.Utc);
        public static readonly DateTime? NO_DATE_SELECTED_NULLABLE = new DateTime(02, 02, 02, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Static field initializers run before this body, so ConnectionHelper and DemoHelper
        /// already exist when Start and the command lambdas use them.
        /// </summary>
        static ApplicationServices()
        {
            ConnectionHelper.Start();
            IsTakingPhoto = false;
            IsAnnotating = false;
            // The first callback loads the notes for a version in the app language, the second
            // reports whether the user watched them fully, and the assembly is the one that
            // contains ReleaseReader.
            ReleaseNotesService.Initialize(async v =>
            {
                // Reduces the app language to its two-letter code, e.g. "fr-FR" becomes "fr"; an
                // unknown culture name throws here.
                var language = new System.Globalization.CultureInfo(Translator.Language).TwoLetterISOLanguageName;
                return await ReleaseReader.GetReleaseNotesAsync(v.ToString(), language);
            }, (v, fullyWatched) =>
            {
                BatMobile.Services.SegmentAnalyticsService.TrackReleaseNotes(fullyWatched, v.ToString());
            }, typeof(ReleaseReader).GetTypeInfo().Assembly);

            ScanCodeCommand = new MutexAsyncCommand(ScanQRCode);
            OpenDemoIntroPopupCommand = new MutexAsyncCommand(async () => await DemoHelper.DisplayDemoPopup(), () => Session?.IsDemoSession == true);
        }

        private static void ConnectionHelper_ConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            string message = e.HasInternetConnection ? Wording.Skeleton.internetConnection : Wording.Skeleton.interConnectionLost;
           // The notification is UI work, so it is posted to the main thread, since the
           // connectivity event may be raised elsewhere.
           MainThread.BeginInvokeOnMainThread(() => NotificationPopup.LaunchNewNotificationAsync(message,SDK.Controls.Notification.NotificationMode.Info));
        }

        public static async Task ScanQRCode()
        {
            // If camera permission is refused, the method returns without scanning.
            if (await BatMobile.SDK.Utils.Permissions.RequestCameraPermission())
            {
                QRCodeScannerViewModel vm = new QRCodeScannerViewModel();
                string query = await vm.ReadCodeAsync();
                // A null or empty scan result ends the method without navigating.
                if (!string.IsNullOrEmpty(query))
                {
                    // new Uri throws if the scanned text is not an absolute URI, and that
                    // exception leaves ScanQRCode.
                    Tuple<ResourceType, Dictionary<string, string>> data = ResourceNavigatorHelper.GetDataFromUrl(new Uri(query));
                    ResourceNavigator navigator = ResourceNavigatorHelper.GetNavigatorFromData(data.Item1, data.Item2);

                    // The navigation task is discarded, so the scan command completes at once and
                    // navigation errors are not observed here.
                    var  _ = AppViewModel.Instance.LaunchNavigation(navigator);
                }
            }
        }

        public static async Task DisplayReleaseNotes(string version)
        {
            // new Version throws on a string that is not a dotted number, e.g. "2.4.1" parses but
            // "beta" does not.
            await ReleaseNotesService.OpenReleaseNotes(new Version(version));
        }

        public static async Task DisplayContactPopup()
        {
            await DisplayPopupService.Instance.PushPopupAsync(new ContactPopup(new ContactPopupViewModel()));
        }

        public static async Task OpenApplicationMarketAsync()
        {
            try
            {
                // If no IUriOpener is registered, Get returns null and the call below throws; the
                // catch turns that into the error message.
                BatMobile.SDK.Utils.IUriOpener uriOpener = DependencyService.Get<BatMobile.SDK.Utils.IUriOpener>();
                uriOpener.OpenMarket();
            }
            catch (Exception)
            {
                // The store name is appended to the error text; on other platforms it is empty,
                // leaving only a trailing space.
                string appStoreName;
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        appStoreName = "App Store";
                        break;
                    case Device.Android:
                        appStoreName = "Play Store";
                        break;
                    default:
                        appStoreName = string.Empty;
                        break;
                }
                await Messager.MessageAsync(Wording.Skeleton.error, Wording.Skeleton.cannotOpenApp + " " + appStoreName, Wording.Skeleton.ok);
            }
        }
    }
}
