using SkiaSharp;

namespace SolbeRia.Annotations.Helpers
{
    public enum BitmapStretch
    {
        /// <summary>
        /// As large as fits, keeping the proportions.
        /// </summary>
        Uniform
    }

    public enum BitmapAlignment
    {
        Center
    }

    public static class BitmapHelper
    {
        /// <summary>
        /// Draws the bitmap in <paramref name="dest"/> as stretched and aligned, and returns the
        /// rect it was drawn in.
        /// </summary>
        public static SKRect DrawBitmap(SKCanvas canvas, SKBitmap bitmap, SKRect dest, BitmapStretch stretch, BitmapAlignment horizontal, BitmapAlignment vertical)
        {
            SKRect rect = GetUniformRect(bitmap.Width, bitmap.Height, dest);
            canvas.DrawBitmap(bitmap, rect);
            return rect;
        }

        /// <summary>
        /// Rect of a width x height picture fitted, centred, into <paramref name="dest"/>.
        /// </summary>
        public static SKRect GetUniformRect(float width, float height, SKRect dest)
        {
            float scale = System.Math.Min(dest.Width / width, dest.Height / height);
            return SKRect.Create(dest.MidX - width * scale / 2, dest.MidY - height * scale / 2, width * scale, height * scale);
        }
    }
}
