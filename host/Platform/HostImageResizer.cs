// Stand-in for the Android head's ImageResizer (002 Droid/SDK), with SkiaSharp for Android's Bitmap:
// an image over maxPixelNb is scaled down to it (both sides alike), then written as JPEG.
using System;
using System.IO;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;
using SkiaSharp;

namespace BatMobile.Host.Platform
{
    public class HostImageResizer : IImageResizer
    {
        /// <summary>
        /// Returns the given stream when the image is within maxPixelNb and JPEG is not forced, else
        /// a new stream of JPEG data at the app's default quality.
        /// </summary>
        public Task<Stream> ResizeImageAsync(Stream stream, float maxPixelNb, bool forceJpegCompression = false)
        {
            using (var data = SKData.Create(stream))
            using (var codec = SKCodec.Create(data))
            {
                double pixels = (double)codec.Info.Width * codec.Info.Height;
                double factor = 1;
                if (pixels > maxPixelNb)
                {
                    factor = Math.Clamp(Math.Sqrt(maxPixelNb / pixels), 0.01, 1);
                }
                else if (!forceJpegCompression)
                {
                    return Task.FromResult(stream);
                }
                using (var bitmap = SKBitmap.Decode(codec))
                using (var resized = bitmap.Resize(new SKImageInfo((int)(codec.Info.Width * factor), (int)(codec.Info.Height * factor)), SKFilterQuality.High))
                {
                    var ms = new MemoryStream();
                    resized.Encode(ms, SKEncodedImageFormat.Jpeg, ImageHelper.GetDefaultJpegCompression());
                    return Task.FromResult<Stream>(ms);
                }
            }
        }
    }
}
