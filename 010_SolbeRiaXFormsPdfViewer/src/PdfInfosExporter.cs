using System;
using System.Threading;
using Xamarin.Forms;

namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// Read access to a DocumentView's current state, handed to view models. Each getter reads
    /// the view when called, so the values are never stale.
    /// </summary>
    public class PdfInfosExporter
    {
        private readonly Func<Rectangle> _visibleBounds;
        private readonly Func<float> _zoomScale;
        private readonly Func<Point> _referencePoint;
        private readonly Func<Size> _currentSize;
        private readonly Func<Size> _documentSize;
        private readonly Func<CancellationTokenSource> _movingAnimationToken;

        public PdfInfosExporter(Func<Rectangle> visibleBounds, Func<float> zoomScale, Func<Point> referencePoint,
            Func<Size> currentSize, Func<Size> documentSize, Func<CancellationTokenSource> movingAnimationToken)
        {
            _visibleBounds = visibleBounds;
            _zoomScale = zoomScale;
            _referencePoint = referencePoint;
            _currentSize = currentSize;
            _documentSize = documentSize;
            _movingAnimationToken = movingAnimationToken;
        }

        public Rectangle GetCurrentVisiblePdfBounds() => _visibleBounds();

        public float GetCurrentZoomScale() => _zoomScale();

        /// <summary>
        /// Size of the page as displayed, at the current zoom.
        /// </summary>
        public Size GetCurrentPdfSize() => _currentSize();

        public Size GetPdfDocumentSize() => _documentSize();

        /// <summary>
        /// A view point to page-relative coordinates. The reference point is the view origin in
        /// displayed page coordinates, so view (100, 50) with reference (300, 0) on a page shown
        /// 800x400 gives (0.5, 0.125).
        /// </summary>
        public Point TransformToDocumentPosition(double x, double y)
        {
            var reference = _referencePoint();
            var size = _currentSize();
            return new Point((x + reference.X) / size.Width, (y + reference.Y) / size.Height);
        }
    }
}
