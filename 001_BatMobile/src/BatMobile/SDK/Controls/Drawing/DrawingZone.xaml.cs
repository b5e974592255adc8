/*
 * Lets touches draw freehand strokes on a Skia canvas view. Each touch id builds its own path in a
 * private dictionary. When a stroke is released or leaves the drawing area, it moves into the
 * binding context's completed-path list, and the first such move also records the canvas pixel
 * size there. Every change invalidates the canvas, and the paint handler redraws all completed
 * paths and then all in-progress ones, using the bound paint or a default one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Effects.TouchTracking;

namespace BatMobile.SDK.Controls.Drawing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawingZone : ContentView
    {
        public static readonly BindableProperty DrawingPaintProperty = BindableProperty.Create(nameof(DrawingPaint), typeof(SKPaint), typeof(DrawingZone));

        public SKPaint DrawingPaint
        {
            get { return (SKPaint)GetValue(DrawingPaintProperty); }
            set { SetValue(DrawingPaintProperty, value); }
        }

        private Dictionary<long, SKPath> _inProgressPaths;
        private SKPaint _defaultPaint;

        public DrawingZone()
        {
            _inProgressPaths = new Dictionary<long, SKPath>();
            _defaultPaint = new SKPaint();

            InitializeComponent();
        }

        /// <summary>
        /// Scales a touch location from view units to canvas pixels; for example, a 1000-pixel
        /// canvas on a 500-unit-wide view maps x = 100 to 200.
        /// </summary>
        private SKPoint ConvertToPixel(Point pt, SKCanvasView canvasView)
            => new SKPoint((float)(canvasView.CanvasSize.Width * pt.X / canvasView.Width),
                           (float)(canvasView.CanvasSize.Height * pt.Y / canvasView.Height));

        /// <summary>
        /// The bounds are in view units, so callers must pass an unconverted location, as the Moved
        /// case does.
        /// </summary>
        private bool IsPointContainedInDrawingArea(SKPoint point)
            => new SKRect(0, 0, (float)drawingCanvas.Width, (float)drawingCanvas.Height).Contains(point);

        private void TouchEffect_TouchAction(object sender, TouchActionEventArgs args)
        {
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    // A second press for an id whose stroke is still in progress is ignored.
                    if (!_inProgressPaths.ContainsKey(args.Id))
                    {
                        SKPath path = new SKPath();
                        path.MoveTo(ConvertToPixel(args.Location, drawingCanvas));
                        // Adding a segment at the same point means a press with no movement
                        // already has a segment in the path.
                        path.LineTo(ConvertToPixel(args.Location, drawingCanvas));
                        _inProgressPaths.Add(args.Id, path);
                        drawingCanvas.InvalidateSurface();
                    }
                    break;
                case TouchActionType.Moved:
                    if (_inProgressPaths.ContainsKey(args.Id))
                    {
                        if (IsPointContainedInDrawingArea(args.Location.ToSKPoint()))
                        {
                            SKPath path = _inProgressPaths[args.Id];
                            path.LineTo(ConvertToPixel(args.Location, drawingCanvas));
                            drawingCanvas.InvalidateSurface();
                        }
                        else
                        {
                            // we moved out of the drawing zone
                            FinalizePath(args.Id);
                        }
                    }
                    break;
                case TouchActionType.Released:
                    if (_inProgressPaths.ContainsKey(args.Id))
                    {
                        FinalizePath(args.Id);
                    }
                    break;
                case TouchActionType.Cancelled:
                    // A cancelled stroke is dropped without being added to the completed paths.
                    if (_inProgressPaths.ContainsKey(args.Id))
                    {
                        _inProgressPaths.Remove(args.Id);
                        drawingCanvas.InvalidateSurface();
                    }
                    break;
            }
        }

        private void FinalizePath(long id)
        {
            // If the binding context is not an IDrawingContext, nothing happens, and the path
            // stays in progress and keeps being drawn.
            if (BindingContext is IDrawingContext drawingContext)
            {
                drawingContext.CompletedPaths.Add(_inProgressPaths[id]);
                _inProgressPaths.Remove(id);
                drawingCanvas.InvalidateSurface();
                // The size is set only while it is still empty, which is normally on the first
                // finished stroke.
                if (drawingContext.DrawingSize == SKSize.Empty)
                {
                    drawingContext.DrawingSize = drawingCanvas.CanvasSize;
                }
            }
        }

        private void Canvas_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var canvas = args.Surface.Canvas;
            // Every invalidation repaints all paths from scratch, so the old frame is cleared
            // first.
            canvas.Clear();

            if (BindingContext is IDrawingContext drawingContext)
            {
                foreach (SKPath path in drawingContext.CompletedPaths)
                {
                    canvas.DrawPath(path, DrawingPaint ?? _defaultPaint);
                }
            }

            // In-progress paths are drawn after completed ones, so they appear on top.
            foreach (SKPath path in _inProgressPaths.Values)
            {
                canvas.DrawPath(path, DrawingPaint ?? _defaultPaint);
            }
        }

        /// <summary>
        /// Discards both in-progress and completed strokes and then repaints a blank canvas.
        /// </summary>
        public void ResetDrawing()
        {
            _inProgressPaths.Clear();
            if (BindingContext is IDrawingContext drawingContext)
                drawingContext.CompletedPaths.Clear();
            drawingCanvas.InvalidateSurface();
        }
    }
}
