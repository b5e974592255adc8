/*
 * Downloads a file into the public Downloads collection. On Android 10 or lower, the URL is handed
 * to the system DownloadManager, which fetches it and shows its own completion notification. Later
 * versions download with HttpClient, write through MediaStore as a pending entry, publish it, and
 * pass the entry's id as a string to DownloadService.CompleteDownloadAsync. OpenDownloadUriAsync
 * turns that id back into a content URI and opens it with a chooser.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using Xamarin.Essentials;

namespace BatMobile.Droid.SDK
{
    public class Downloader : IDownloader
    {
        public static void Init()
        {
        }

        public async Task Download(string fileName, string url, int downloadNotificationId)
        {
            // Branches on the Android release number: 10 or lower takes the DownloadManager path,
            // anything higher takes the MediaStore path.
            if (DeviceInfo.Version.Major <= 10)
            {
                using Android.Net.Uri downloadUri = Android.Net.Uri.Parse(url);
                using DownloadManager.Request request = new DownloadManager.Request(Android.Net.Uri.Parse(url));

                DownloadManager manager = DownloadManager.FromContext(Android.App.Application.Context);

                request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, fileName);
                request.SetTitle($"{fileName}");

                // Enqueue returns at once while the system service downloads. This branch does not
                // call DownloadService, so completion is shown only by DownloadManager's
                // notification.
                long id = manager.Enqueue(request);
            }
            else
            {
                using var client = new HttpClient();
                using (var response = await client.GetAsync(url))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        using (var downloadStream = await response.Content.ReadAsStreamAsync())
                        {
                            ContentValues values = new ContentValues();
                            values.Put(MediaStore.IMediaColumns.Title, fileName);
                            values.Put(MediaStore.IMediaColumns.DisplayName, fileName);
                            // While is_pending is true the entry stays hidden from other apps, so
                            // nobody reads a half-written file.
                            values.Put("is_pending", true);

                            ContentResolver contentResolver = Android.App.Application.Context.ContentResolver;
                            var newUri = contentResolver.Insert(MediaStore.Downloads.ExternalContentUri, values);
                            using (var saveStream = contentResolver.OpenOutputStream(newUri))
                            {
                                await downloadStream.CopyToAsync(saveStream);
                            }

                            // Clearing first makes the update change only is_pending, which
                            // publishes the finished file.
                            values.Clear();
                            values.Put("is_pending", false);
                            contentResolver.Update(newUri, values, null);

                            // The row id read back is what CompleteDownloadAsync receives as a
                            // string and what OpenDownloadUriAsync later parses.
                            var cursor = contentResolver.Query(newUri, new string[] { MediaStore.MediaColumns.Id }, null, null, null);

                            if (cursor != null)
                            {
                                if (cursor.MoveToFirst())
                                {
                                    int idColumn = cursor.GetColumnIndexOrThrow(MediaStore.MediaColumns.Id);
                                    long downloadId = cursor.GetLong(idColumn);
                                    await DownloadService.CompleteDownloadAsync(downloadNotificationId, fileName, downloadId.ToString());
                                    return;
                                }
                            }
                        }
                    }
                }

                // Reached on a non-success status, a null cursor or an empty cursor; callers learn
                // only that the download failed.
                throw new System.Exception();
            }
        }

        public Task OpenDownloadUriAsync(string downloadUri)
        {
            // downloadUri must be the numeric id string from Download, or long.Parse throws;
            // "1234" gives the Downloads content URI with /1234 appended.
            var intent = new Intent(Intent.ActionView, ContentUris.WithAppendedId(MediaStore.Downloads.ExternalContentUri, long.Parse(downloadUri)));
            // The read grant lets the app chosen in the chooser open the content URI.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            var chooserIntent = Intent.CreateChooser(intent, "");
            // NewTask is needed because the chooser is started from the application context.
            chooserIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            Android.App.Application.Context.StartActivity(chooserIntent);
            return Task.FromResult(true);
        }
    }
}
