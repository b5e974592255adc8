// Stand-in for Mono.Android's Android.Graphics.Bitmap, BitmapFactory and Color (Xamarin.Android is not
// served here): a bitmap held in a SkiaSharp SKBitmap.
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        internal readonly SKColor Value;

        Color(SKColor value)
        {
            Value = value;
        }

        public static Color White => new Color(SKColors.White);
    }

    public class Bitmap : Java.Lang.Object
    {
        public enum Config { Argb8888 }

        public enum CompressFormat { Jpeg, Png }

        internal readonly SKBitmap SKBitmap;

        internal Bitmap(SKBitmap bitmap)
        {
            SKBitmap = bitmap;
        }

        public int Width => SKBitmap.Width;
        public int Height => SKBitmap.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(new SKBitmap(width, height, SKColorType.Bgra8888, SKAlphaType.Premul));
        }

        /// <summary>Fills the whole bitmap with the colour.</summary>
        public void EraseColor(Color color)
        {
            SKBitmap.Erase(color.Value);
        }

        /// <summary>Writes the bitmap to the stream, encoded in that format (quality 0 to 100).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            return SKBitmap.Encode(stream, format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, quality);
        }

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
        {
            return Task.Run(() => Compress(format, quality, stream));
        }

        public override void Dispose()
        {
            SKBitmap.Dispose();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Decodes a picture; null when the stream holds none.</summary>
        public static Task<Bitmap> DecodeStreamAsync(Stream stream)
        {
            return Task.Run(() =>
            {
                SKBitmap bitmap = SKBitmap.Decode(stream);
                return bitmap == null ? null : new Bitmap(bitmap);
            });
        }
    }
}
