using SkiaSharp;

namespace SolbeRia.Annotations.Helpers
{
    /// <summary>
    /// Access of the view models to one canvas of the screen.
    /// </summary>
    public abstract class AnnotationsSkiaCanvasHelper
    {
        /// <summary>
        /// Gets the size of the canvas in pixels.
        /// </summary>
        public abstract SKSize GetCanvasSize();

        /// <summary>
        /// Gets the size of the view in its own units (touch locations are given in them).
        /// </summary>
        public abstract SKSize GetSize();

        /// <summary>
        /// Asks the canvas to paint again.
        /// </summary>
        public abstract void InvalidateCanvas();

        /// <summary>
        /// Converts a touch location in view units into canvas pixels.
        /// </summary>
        public SKPoint ConvertToPixel(SKPoint location)
        {
            SKSize canvasSize = GetCanvasSize();
            SKSize size = GetSize();
            return new SKPoint(location.X * canvasSize.Width / size.Width, location.Y * canvasSize.Height / size.Height);
        }
    }
}
