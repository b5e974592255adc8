/*
 * Downloads one or more files once the external storage permission is granted, naming each from
 * the server's Content-Disposition header or else from the caller's name. On Android 10 and
 * earlier, one info popup is shown and the platform downloader is called per file; on other
 * platforms and newer Android, each file also gets a local progress notification whose id is
 * passed to the downloader. CompleteDownloadAsync and OpenDownloadUri handle the end of a
 * download, offering both an in-app popup and a local notification that open the file.
 */
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Controls.Notification;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Utils;
using BatMobile.Wording;
using Plugin.LocalNotification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Services
{
    public static class DownloadService
    {
        /// <summary>
        /// Sends a HEAD request and strips the quotes from the header's file name, so
        /// "\"plan.pdf\"" gives plan.pdf. Any failure, including a missing header, yields null, and
        /// callers then use their own name.
        /// </summary>
        static async Task<string> GuessFilenameAsync(string url)
        {
            try
            {
                var headResponse = (await WebServicesClient.GetHeadResponseAsync(url));

                return headResponse.Content.Headers.ContentDisposition.FileName.Replace("\"", "");
            }
            catch
            {
                return null;
            }
        }

        static async Task DownloadMultipleAndroid10SpecificAsync(IEnumerable<(string Uri, string FileName)> downloads)
        {
            try
            {
                NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.downloadNotification, NotificationMode.Info);
                // Files are fetched one after another; an exception on any item ends the loop,
                // skips the remaining items and shows one failure popup.
                foreach ((string Uri, string FileName) download in downloads)
                {
                    var fileName = await GuessFilenameAsync(download.Uri) ?? download.FileName;
                    await DependencyService.Get<IDownloader>().Download(fileName, download.Uri);
                }
            }
            catch (Exception)
            {
                NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.downloadError, NotificationMode.Failure);
            }
        }

        static async Task DownloadMultipleDefaultAsync(IEnumerable<(string Uri, string FileName)> downloads)
        {
            try
            {
                NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.downloadBegin, NotificationMode.Info);
                foreach ((string Uri, string FileName) download in downloads)
                {
                    // Next(10000) gives an id from 0 to 9999, used for the progress notification
                    // and handed to the downloader so the completion can use the same id.
                    var notificationId = new Random().Next(10000);
                    var fileName = await GuessFilenameAsync(download.Uri) ?? download.FileName;
                    var downloadNotification = new DownloadNotification(string.Empty)
                    {
                        NotificationId = notificationId,
                        Title = Wording.Skeleton.downloadRunning,
                        Description = fileName
                    };
                    await LocalNotificationCenter.Current.Show(downloadNotification);
                    await DependencyService.Get<IDownloader>().Download(fileName, download.Uri, notificationId);
                }
            }
            catch (Exception)
            {
                NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.downloadError, NotificationMode.Failure);
            }
        }

        public static async Task DownloadMultipleAsync(IEnumerable<(string Uri, string FileName)> downloads)
        {
            if (await Permissions.RequestExternalStoragePermission())
            {
                // Android 10 and lower take the specific path; iOS, other platforms and Android 11
                // or later take the default one. Nothing happens when the permission is refused.
                if (Device.RuntimePlatform == "Android" && Xamarin.Essentials.DeviceInfo.Version.Major <= 10)
                {
                    await DownloadMultipleAndroid10SpecificAsync(downloads);
                }
                else
                {
                    await DownloadMultipleDefaultAsync(downloads);
                }
            }
        }

        /// <summary>
        /// defaultFileName may be null; it is used only when the header gives no name.
        /// </summary>
        public static async Task DownloadAsync(string downloadLink, string defaultFileName = null) =>
            await DownloadMultipleAsync(EnumerableTools.AsEnumerable((downloadLink, defaultFileName)));

        public static readonly string DownloadNotificationChannelId = "Channel_Downloads";
        
        /// <summary>
        /// Notification permission is requested when notifications are off, but the popup and the
        /// notification are both shown either way.
        /// </summary>
        public static async Task CompleteDownloadAsync(int downloadNotificationId, string fileName, string downloadUri)
        {
            if (!await LocalNotificationCenter.Current.AreNotificationsEnabled())
            { await LocalNotificationCenter.Current.RequestNotificationPermission(); }


            // On prévient l'utilisateur qu'il peut ouvrir le fichier en cliquant dessus, si le clique de l'utilisateur sur la notification ne fonctionne pas
            NotificationPopup.LaunchNewNotificationAsync($"{Wording.Skeleton.downloadEnded} ({fileName})", NotificationMode.Success, 4000,
                new NotificationOption('\uF15C'.ToString(), Wording.Skeleton.open, async () => await OpenDownloadUri(downloadUri)));

            // On met quand même une notification si l'utilisateur a une inscription au clique sur les notifications
            await LocalNotificationCenter.Current.Show(new DownloadNotification(downloadUri)
            {
                NotificationId = downloadNotificationId,
                Title = Wording.Skeleton.downloadEnded,
                Description = fileName
            });
        }

        public static async Task OpenDownloadUri(string downloadUri)
        {
            // Android 11 or later opens through the downloader, the mirror of the version split
            // used when downloading; every other case opens the URI directly.
            if (Device.RuntimePlatform == "Android" && Xamarin.Essentials.DeviceInfo.Version.Major >= 11)
            {
                await DependencyService.Get<IDownloader>().OpenDownloadUriAsync(downloadUri);
            }
            else
            {
                await DependencyService.Get<IUriOpener>().OpenUri(downloadUri);
            }
        }
    }
}
