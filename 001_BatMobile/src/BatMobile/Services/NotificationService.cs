/*
 * Routes taps on local notifications to opening a download URI. Once Initialize subscribes the
 * handler to the local-notification center, a tapped notification that carries returning data has
 * that data passed to DownloadService.OpenDownloadUri. On Android, taps from channels other than
 * the download channel are ignored. DownloadNotification builds requests that pass this filter by
 * storing the URI as returning data and setting the download channel id. Instance lazily creates
 * one shared service.
 */
using System;
using System.Threading;

namespace BatMobile.Services
{
    public class NotificationService
    {
        /// <summary>
        /// Preventing problems when using static field with multiple threads
        /// </summary>
        private static volatile NotificationService _instance;

        /// <summary>
        /// The Lock object to be used when creating the instance of the service
        /// </summary>
        private  static object _instanceLock = new object();

        private async void Current_NotificationActionTapped(Plugin.LocalNotification.EventArgs.NotificationActionEventArgs e)
        {
            // The channel filter applies only on Android, so on other platforms every tapped
            // notification with returning data is treated as a download URI.
            if (Xamarin.Forms.Device.RuntimePlatform == "Android" && !string.Equals(e.Request.Android.ChannelId, DownloadService.DownloadNotificationChannelId))
                return;
            // Notifications without returning data, or with only whitespace, open nothing.
            if (e.IsTapped && !string.IsNullOrWhiteSpace(e.Request.ReturningData))
            {
                await DownloadService.OpenDownloadUri(e.Request.ReturningData);
            }
        }
        /// <summary>
        /// Each call adds another subscription, so calling this twice makes every tap open the URI
        /// twice.
        /// </summary>
        public void Initialize()
        {
            Plugin.LocalNotification.LocalNotificationCenter.Current.NotificationActionTapped += Current_NotificationActionTapped;
        }
        /// <summary>
        /// Singleton instance
        /// </summary>
        public static NotificationService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance between the first check and taking the lock.
                        if (_instance == null)
                        {
                            _instance = new NotificationService();
                        }
                    }
                }
                return _instance;
            }
        }
    }

    public class DownloadNotification : Plugin.LocalNotification.NotificationRequest
    {
        public DownloadNotification(string downloadUri)
        {
            ReturningData = downloadUri;
            Android.ChannelId = DownloadService.DownloadNotificationChannelId;
        }
    }
}
