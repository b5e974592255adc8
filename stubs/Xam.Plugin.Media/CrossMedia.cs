// Stand-in for the Xam.Plugin.Media package (Plugin.Media, Plugin.Media.Abstractions). No device camera
// or photo library is rebuilt here: picking or taking a photo ends as if the user had cancelled (null).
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
    }

    /// <summary>
    /// The picker of a machine without camera or photo library: the user never picks anything.
    /// </summary>
    public class MediaImplementation
    {
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult<MediaFile>(null);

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
