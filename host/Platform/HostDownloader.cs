// Stand-in for the Android head's Downloader (002 Droid/SDK), on its Android 11+ path: the file is
// fetched with HttpClient into the Download folder, then the app is told the download is complete,
// with the file's path as its id.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;
using BatMobile.Services;

namespace BatMobile.Host.Platform
{
    public class HostDownloader : IDownloader
    {
        /// <summary>
        /// Throws, as on Android, when the server does not give the file.
        /// </summary>
        public async Task Download(string fileName, string url, int downloadNotificationId)
        {
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(url))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception();
                }
                var folder = new HostEnvironmentPath().GetExternalFolderPath("Download");
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, fileName);
                using (var file = File.Create(path))
                {
                    await response.Content.CopyToAsync(file);
                }
                await DownloadService.CompleteDownloadAsync(downloadNotificationId, fileName, path);
            }
        }

        public Task OpenDownloadUriAsync(string downloadUri)
        {
            Console.WriteLine($"open: {downloadUri}");
            return Task.CompletedTask;
        }
    }
}
