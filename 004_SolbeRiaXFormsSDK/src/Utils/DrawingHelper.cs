using SkiaSharp;

namespace SolbeRia.XForms.SDK.Utils
{
    public static class DrawingHelper
    {
        /// <summary>
        /// Draws a chevron of the given size centred on (x, y): pointing down at rotation 0,
        /// turned clockwise by rotation degrees.
        /// </summary>
        public static void DrawChevron(SKCanvas canvas, SKPaint paint, float x, float y, float rotation, float width, float height)
        {
            canvas.Save();
            canvas.Translate(x, y);
            canvas.RotateDegrees(rotation);
            using (var path = new SKPath())
            {
                path.MoveTo(-width / 2, -height / 2);
                path.LineTo(0, height / 2);
                path.LineTo(width / 2, -height / 2);
                canvas.DrawPath(path, paint);
            }
            canvas.Restore();
        }
    }
}
