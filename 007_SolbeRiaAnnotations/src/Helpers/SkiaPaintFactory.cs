using SkiaSharp;

namespace SolbeRia.Annotations.Helpers
{
    public static class SkiaPaintFactory
    {
        /// <summary>
        /// Gets a new paint for a text box being dragged out: a thin outline.
        /// </summary>
        public static SKPaint TextProgressPaint => new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = 2, IsAntialias = true };

        public static SKTypeface GetDefaultTypeface(bool bold, bool italic)
        {
            return SKTypeface.FromFamilyName(null, bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
        }
    }
}
