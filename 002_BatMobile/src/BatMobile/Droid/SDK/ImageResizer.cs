/*
 * Shrinks an image so its pixel count fits under maxPixelNb and re-encodes it as JPEG at
 * ImageHelper's default quality. Only the bounds are read first. The caller's own stream comes
 * back untouched when the image is small enough and JPEG is not forced. Otherwise the image is
 * decoded with a power-of-two sample size and scaled exactly to the target.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using BatMobile.SDK.Utils;

namespace BatMobile.Droid.SDK
{
    public class ImageResizer : IImageResizer
    {
        /// <summary>
        /// Returns the largest power of two that keeps the decoded size at or above the request.
        /// For 4000x3000 to 1000x750, the halves 2000x1500 allow 2 and then 4, but 500 is below
        /// 1000, so the result is 4 (decoded 1000x750).
        /// </summary>
        private int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;
            if (height > reqHeight || width > reqWidth)
            {
                int halfHeight = height / 2;
                int halfWidth = width / 2;
                while (halfHeight / inSampleSize >= reqHeight && halfWidth / inSampleSize >= reqWidth)
                {
                    inSampleSize *= 2;
                }
            }
            return inSampleSize;
        }

        public async Task<Stream> ResizeImageAsync(Stream stream, float maxPixelNb, bool forceJpegCompression = false)
        {
            // With InJustDecodeBounds, decoding only fills OutWidth and OutHeight and allocates no
            // pixels.
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };

            using (var bmp = await BitmapFactory.DecodeStreamAsync(stream, null, options))
            {
                double factor = 1;

                if (options.OutHeight * options.OutWidth > maxPixelNb)
                {
                    // 4000x3000 is 12M pixels; with a 3M limit the factor is sqrt(0.25) = 0.5,
                    // giving 2000x1500. The clamp keeps the factor between 0.01 and 1.
                    factor = Math.Clamp(Math.Sqrt(maxPixelNb / (options.OutHeight * options.OutWidth)), 0.01, 1);
                }
                else if (!forceJpegCompression)
                {
                    return stream;
                }

                int finalWidth = (int)(options.OutWidth * factor);
                int finalHeight = (int)(options.OutHeight * factor);

                options.InSampleSize = CalculateInSampleSize(options, finalWidth, finalHeight);
                options.InJustDecodeBounds = false;

                // The bounds pass consumed the stream, so it must be rewound, which requires a
                // seekable stream.
                stream.Seek(0, SeekOrigin.Begin);
                using (var resizedBmp = await BitmapFactory.DecodeStreamAsync(stream, null, options))
                {
                    // Sampling usually leaves the bitmap larger than the target, so it is scaled
                    // to the exact size; equal sizes occur, for example, when JPEG is forced at
                    // factor 1.
                    if (finalWidth != resizedBmp.Width || finalHeight != resizedBmp.Height)
                    {
                        using (var resized_resizedBmp = Bitmap.CreateScaledBitmap(resizedBmp, finalWidth, finalHeight, true))
                        {
                            // After compression the position is at the end of the data, so a
                            // reader must seek to 0 first.
                            var ms = new MemoryStream();

                            await resized_resizedBmp.CompressAsync(Bitmap.CompressFormat.Jpeg, ImageHelper.GetDefaultJpegCompression(), ms);

                            return ms;
                        }
                    }
                    else
                    {
                        var ms = new MemoryStream();

                        await resizedBmp.CompressAsync(Bitmap.CompressFormat.Jpeg, ImageHelper.GetDefaultJpegCompression(), ms);

                        return ms;
                    }
                }
            }
        }
    }
}
