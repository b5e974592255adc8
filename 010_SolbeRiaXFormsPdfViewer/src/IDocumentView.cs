/*
 * Declares what an overlay needs from a document view: events for position changes, zoom and move
 * start and stop, rendering, source changes and taps, and two mappings between document and view
 * coordinates.
 */
using System;

namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// A document view that an OverlayView lays its items over.
    /// </summary>
    public interface IDocumentView
    {
        event EventHandler PositionsChanged;
        event EventHandler ZoomStarted;
        event EventHandler ZoomStopped;
        event EventHandler MoveStarted;
        event EventHandler MoveStopped;
        event EventHandler DocumentRendered;
        event EventHandler DocumentSourceChanged;
        event EventHandler<PointEventArgs> SingleTapped;
        event EventHandler<PointEventArgs> LongTapped;

        void TransformPosition(double documentX, double documentY, out double viewX, out double viewY);

        /// <summary>
        /// Maps the other way, view to document; LayeredPdfView converts tap points with it.
        /// </summary>
        void TransformReversePosition(double viewX, double viewY, out double documentX, out double documentY);
    }
}
