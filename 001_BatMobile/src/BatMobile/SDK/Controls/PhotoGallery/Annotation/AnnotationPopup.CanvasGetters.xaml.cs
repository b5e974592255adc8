/*
 * Gives the rest of the partial class private access to five SkiaSharp canvas views, each getter
 * returning its stored field as is, with no creation, caching or checks.
 */
using SkiaSharp.Views.Forms;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    public partial class AnnotationPopup
    {
        /// <summary>
        /// The view object held in the field is returned itself, not a copy.
        /// </summary>
        private SKCanvasView GetCompletedPathsCanvas()
        {
            return canvasCompletedPaths;
        }

        private SKCanvasView GetProgressPathsCanvas()
        {
            return canvasProgressPaths;
        }

        private SKCanvasView GetMaskCanvas()
        {
            return canvasMask;
        }

        private SKCanvasView GetBackCanvas()
        {
            return canvasBackView;
        }

        private SKCanvasView GetCropCanvas()
        {
            return canvasCropView;
        }
    }
}
