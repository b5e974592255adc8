/*
 * Image utilities. Resizing is delegated to a platform IImageResizer obtained from
 * DependencyService, capped by a pixel count that defaults to MAX_PIXEL_NB. JPEG quality is given
 * on a 0 to 100 or a 0 to 1 scale. Rotate draws a bitmap rotated about its centre onto a new
 * canvas sized to fit.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using SkiaSharp;

namespace BatMobile.SDK.Utils
{
    public static class ImageHelper
    {
        /// <summary>
        /// Default pixel-count cap for ResizeImageAsync.
        /// </summary>
        public const int MAX_PIXEL_NB = 4000000;
        public const float DEFAULT_COMPRESSION_QUALITY_RATE = 0.5f;

        public static async Task<Stream> ResizeImageAsync(Stream stream, float maxPixelNb, bool forceJpegCompression = false)
        {
            return await DependencyService.Get<IImageResizer>()
                 .ResizeImageAsync(stream, maxPixelNb, forceJpegCompression);
        }

        public static async Task<Stream> ResizeImageAsync(Stream stream, bool forceJpegCompression = false)
        {
            return await ResizeImageAsync(stream, MAX_PIXEL_NB, forceJpegCompression);
        }

        /// <summary>
        /// Quality is 100, or 95 when imageSize exceeds 5,000,000.
        /// </summary>
        public static int GetOptimalJpegCompression(double imageSize)
        {
            int quality = 100;

            if (imageSize > 5000000) // If image > 5Mb
            {
                quality = 95;
            }

            return quality;
        }

        public static int GetDefaultJpegCompression() => 50;

        public static float GetDefaultJpegCompressionAsRate() => DEFAULT_COMPRESSION_QUALITY_RATE;

        public static float GetOptimalJpegCompressionAsRate(double imageSize)
        {
            float quality = 1f;

            if (imageSize > 5000000) // If image > 5Mb
            {
                quality = 0.95f;
            }

            return quality;
        }

        /// <summary>
        /// Compares the extension to .jpg or .jpeg, ignoring case.
        /// </summary>
        public static bool IsJpeg(this string filePath)
        {
            return String.Equals(Path.GetExtension(filePath), ".jpg", StringComparison.CurrentCultureIgnoreCase) ||
                   String.Equals(Path.GetExtension(filePath), ".jpeg", StringComparison.CurrentCultureIgnoreCase);
        }


        /// <summary>
        /// Angle is in degrees. The caller owns the returned bitmap.
        /// </summary>
        public static SKBitmap Rotate(SKBitmap bitmap, double angle)
        {
            double radians = Math.PI * angle / 180;
            float sine = (float)Math.Abs(Math.Sin(radians));
            float cosine = (float)Math.Abs(Math.Cos(radians));
            int originalWidth = bitmap.Width;
            int originalHeight = bitmap.Height;
            // Bounding box of the rotated image: 100×50 at 90° gives 50×100, and at 45° about
            // 106×106.
            int rotatedWidth = (int)(cosine * originalWidth + sine * originalHeight);
            int rotatedHeight = (int)(cosine * originalHeight + sine * originalWidth);

            SKBitmap rotatedBitmap = new SKBitmap(rotatedWidth, rotatedHeight);

            using (var surface = new SKCanvas(rotatedBitmap))
            {
                surface.Clear();
                // Moves the origin to the new centre and rotates there, then offsets by half the
                // original size so the source centre lands on the canvas centre.
                surface.Translate(rotatedWidth / 2, rotatedHeight / 2);
                surface.RotateDegrees((float)angle);
                surface.Translate(-originalWidth / 2, -originalHeight / 2);
                surface.DrawBitmap(bitmap, new SKPoint());
            }
            return rotatedBitmap;
        }
    }
}
