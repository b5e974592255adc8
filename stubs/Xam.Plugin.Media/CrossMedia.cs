// Stand-in for the Xam.Plugin.Media package (Plugin.Media, Plugin.Media.Abstractions). No device camera
// is rebuilt here: taking a photo ends as if the user had cancelled (null). The photo library is the
// platform's picker (set by the start): the photo picked is the file it gives.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    /// <summary>
    /// Gives the media picker of the platform.
    /// </summary>
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();

        /// <summary>The platform's photo library, set by the platform: the path of the photo picked, null when the user cancels.</summary>
        public static Func<Task<string>> Gallery { get; set; } = () => Task.FromResult<string>(null);
    }

    /// <summary>
    /// The picker of a machine without camera: the photo library is the platform's.
    /// </summary>
    public class MediaImplementation
    {
        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            string path = await CrossMedia.Gallery();
            return path == null ? null : new MediaFile(path);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult<MediaFile>(null);
    }
}

namespace Plugin.Media.Abstractions
{
    public class PickMediaOptions
    {
        public bool RotateImage { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public bool AllowCropping { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public bool RotateImage { get; set; }
    }

    public enum CameraDevice
    {
        Rear
    }

    /// <summary>
    /// A picked photo, stored at Path.
    /// </summary>
    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// Opens the file for reading; the stand-in keeps photos upright, so there is nothing to rotate.
        /// </summary>
        public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }
}
