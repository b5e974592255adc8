/*
 * Downloads a URL to a named file, or opens a download URI.
 */
using System.Threading.Tasks;

namespace BatMobile.SDK.Utils
{
    public interface IDownloader
    {
        Task Download(string fileName, string url, int downloadNotificationId = 0);
        Task OpenDownloadUriAsync(string downloadUri);
    }
}
