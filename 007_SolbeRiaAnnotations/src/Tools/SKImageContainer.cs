using System.Collections.Generic;
using SkiaSharp;
using SolbeRia.Annotations.Helpers;

namespace SolbeRia.Annotations.Tools
{
    /// <summary>
    /// The image being annotated, with the matrix zooming and panning it on screen.
    /// </summary>
    public class SKImageContainer
    {
        private readonly Dictionary<long, SKPoint> _touches = new Dictionary<long, SKPoint>();

        /// <summary>
        /// Keeps a copy of the image, so that drawing on <see cref="Image"/> leaves the given one untouched.
        /// </summary>
        public SKImageContainer(SKBitmap image)
        {
            Image = image?.Copy();
        }

        public SKBitmap Image { get; set; }

        /// <summary>
        /// Gets the zoom and pan of the image on screen.
        /// </summary>
        public SKMatrix Matrix { get; private set; } = SKMatrix.Identity;

        public void SetMatrix(SKMatrix matrix)
        {
            Matrix = matrix;
        }

        /// <summary>
        /// One finger pans the image, two fingers zoom it; points are in screen pixels.
        /// </summary>
        public void ManageTouch(long touchId, TouchType touchType, SKPoint point, SKRect drawingRect)
        {
            Matrix = Matrix.PostConcat(ManipulationHelper.ManageTouch(_touches, touchId, touchType, point));
        }
    }
}
