/*
 * Draws measure elements onto a SkiaSharp canvas. DrawShapeOnCanvas picks a drawer by element
 * type, either surface or length. Each drawer builds paths from points already in screen
 * coordinates, then calls DrawValueFrame to label the result. The label is a rounded frame centred
 * horizontally on the element's MatrixedPastillePoint. Its paints come from the element, except
 * for the scale editor, which gets shared red paints. The static paint factories are also used by
 * the elements to build their own paints, and sizes are converted from device-independent units
 * with ToPhysicalPixel.
 */
using BatMobile.SDK.Utils;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.Mesure
{
    public static class MeasureCanvasHelper
    {
        # region Const

        /// <summary>
        /// Gap added around the marker shapes to get ScaledShapesContourWidth.
        /// </summary>
        private static readonly float _scaledContourDistance = 4f.ToPhysicalPixel();
        /// <summary>
        /// Default stroke width for the GetPaint overload that takes no explicit width.
        /// </summary>
        private static readonly float _initialStrokeWidth = 2f.ToPhysicalPixel();
        /// <summary>
        /// Shared red paints, used only for the scale editor's label frame in place of the
        /// element's own paints.
        /// </summary>
        private static SKPaint ClickableFrameBorderPaint = GetPaint(SKPaintStyle.Stroke, Color.Red, 2f.ToPhysicalPixel());
        private static SKPaint ClickableFrameTextPaint = GetTextPaint(Color.Red);
        public static readonly float PastilleDistance = 4f.ToPhysicalPixel();

        /// <summary>
        /// Marker size is 24 units on screens whose density exceeds 1 and 28 otherwise, before
        /// conversion to physical pixels.
        /// </summary>
        public static readonly double ScaledShapesWidth = DensityHelper.DensityAsFloat > 1 ? 24f.ToPhysicalPixel() : 28f.ToPhysicalPixel();
        /// <summary>
        /// Static fields initialise in textual order, so this must stay below ScaledShapesWidth or
        /// it would read 0.
        /// </summary>
        public static readonly double ScaledShapesContourWidth = ScaledShapesWidth + _scaledContourDistance;
        # endregion

        # region PastilleCanvasDrawing

        /// <summary>
        /// Draws a surface as an open outline while it is being built, or as a filled closed
        /// polygon once completed, with a dot on each vertex and the area label when complete.
        /// </summary>
        private static void DrawSurfaceShapeOnCanvas(MeasureSurfaceElementViewModel item, List<SKPoint> points, SKCanvas canvas)
        {
            if (!points.Any() || points.Count == 0)
                return;
            SKPath path = new SKPath();
            SKPath outlinePath = new SKPath();
            #region Pastille

            // Shape

            path.MoveTo(points.First());
            outlinePath.MoveTo(points.First());

            // The outline follows every point. The fill path only gets edges for a completed
            // shape, so an unfinished surface shows lines without a fill.
            for (int i = 1; i < points.Count; i++)
            {
                outlinePath.LineTo(points[i]);
                if (item.IsCompleted)
                    path.LineTo(points[i]);
            }

            // Completion closes both paths back to the first point. The fill is drawn before the
            // stroke so the outline stays on top.
            if (item.IsCompleted)
            {
                outlinePath.LineTo(points[0]);
                path.LineTo(points[0]);
                canvas.DrawPath(path, item.ShapeFillPaint);
            }

            canvas.DrawPath(outlinePath, item.StrokePaint);

            var pixel = 4f.ToPhysicalPixel();

            // Points
            for (int i = 0; i < points.Count; i++)
            {
                // On an unfinished surface the first vertex is painted again with WhiteFillPaint
                // at the same radius, marking where the shape started.
                if (i == 0 && !item.IsCompleted)
                {
                    canvas.DrawCircle(points[i].X, points[i].Y, pixel, item.StrokeFillPaint);
                    canvas.DrawCircle(points[i].X, points[i].Y, pixel, item.WhiteFillPaint);
                }
                else
                    canvas.DrawCircle(points[i].X, points[i].Y, pixel, item.StrokeFillPaint);
            }

            if (item.IsCompleted)
            {
                // The area needs a positive plan scale, otherwise the not-applicable wording is
                // shown. The unit is the squared form of the current unit.
                var value = item.PlanScale > 0
                ? item.Surface.ToString("0.00") + " " + item.CurrentUnit.MeasureUnit.GetSquaredUnit().GetSymbol()
                : Wording.Business.notApplicable;

                DrawValueFrame(item, value, canvas);
            }
            #endregion
        }

        /// <summary>
        /// Draws a length as a polyline: a tick across the line at each end, a small circle at each
        /// interior point, and the distance label once there are two points.
        /// </summary>
        private static void DrawMetreShapeOnCanvas(MeasureMeterElementViewModel item, List<SKPoint> points, SKCanvas canvas)
        {
            // Declared outside the loop, so a lone point, being both first and last with no
            // neighbour, leaves it at 0 and keeps its tick vertical.
            double angle = 0;
            var radius = 7f.ToPhysicalPixel();
            SKPath path = new SKPath();
            for (int i = 0; i < points.Count; i++)
            {
                SKPoint current = points[i];
                bool hasNext = i + 1 < points.Count;
                bool hasPrevious = i > 0;
                bool first = i == 0;
                bool last = i == points.Count - 1;

                if (first)
                    path.MoveTo(current.X, current.Y);

                // Ends get a tick of length 2 × radius centred on the point, while interior points
                // get a circle instead.
                if (first || last)
                {
                    SKPoint? opposite = null;
                    SKPoint? adjacent = null;

                    var topPoint = new SKPoint(0, -radius);
                    var bottomPoint = new SKPoint(0, radius);

                    // opposite takes the neighbour's X and this point's Y. That makes a right
                    // triangle: current–opposite is the horizontal leg, current–adjacent the
                    // segment itself and adjacent–opposite the vertical leg.
                    if (first && hasNext)
                    {
                        adjacent = points[i + 1];
                        opposite = new SKPoint(adjacent.Value.X, current.Y);
                    }
                    else if (last && hasPrevious)
                    {
                        adjacent = points[i - 1];
                        opposite = new SKPoint(adjacent.Value.X, current.Y);
                    }

                    if(opposite != null)
                    {
                        var xDistance = SKPoint.Distance(current, opposite.Value);
                        // A vertical segment gives π/2 directly, which also avoids dividing by
                        // zero in the cosine formula.
                        if(xDistance == 0)
                            angle = Math.PI / 2;
                        else
                        {
                            var yDistance = SKPoint.Distance(current, adjacent.Value);

                            var otherDistance = SKPoint.Distance(adjacent.Value, opposite.Value);

                            // The law of cosines gives the angle between segment and horizontal.
                            // Example: current (0,0) and adjacent (10,10) give legs of 10 and a
                            // segment of about 14.14, so acos((100 + 200 − 100) / (2 × 10 ×
                            // 14.14)) ≈ acos(0.707) = π/4.
                            if (yDistance == 0)
                                angle = 0;
                            else
                                angle = Math.Acos((xDistance * xDistance + yDistance * yDistance - otherDistance * otherDistance) / (2 * xDistance * yDistance));
                        }

                        // acos only yields 0 to π, so the direction sets the sign. A segment going
                        // up-right or down-left in screen coordinates (Y grows downward) negates
                        // the angle; in the example above neither test holds and it stays
                        // positive.
                        var boolTest = current.X < adjacent.Value.X && current.Y > adjacent.Value.Y;
                        var boolTest2 = current.X > adjacent.Value.X && current.Y < adjacent.Value.Y;
                        if (boolTest || boolTest2)
                            angle = -angle;
                    }
                    
                    topPoint.RotatePoint(angle);
                    bottomPoint.RotatePoint(angle);

                    path.MoveTo(current.X + topPoint.X, current.Y + topPoint.Y);
                    path.LineTo(current.X + bottomPoint.X, current.Y + bottomPoint.Y);
                }
                else path.AddCircle(current.X, current.Y, 4f.ToPhysicalPixel());

                // Returning to the point after its tick or circle makes the next segment start
                // from the point itself rather than from the tick's end.
                path.MoveTo(current);

                if (hasNext)
                    path.LineTo(points[i + 1].X, points[i + 1].Y);
            }

            // As with surfaces, a value is shown only when the plan scale is positive.
            var text = item.PlanScale > 0 ? item.Distance.ToString("0.00") + " " + item.CurrentUnit.Symbole : Wording.Business.notApplicable;

            canvas.DrawPath(path, item.StrokeFillPaint);

            // A single point has no length, so no label is drawn.
            if (points.Count > 1)
                DrawValueFrame(item, text, canvas);
        }

        /// <summary>
        /// Draws the value text in a rounded, translucent frame anchored at the element's
        /// MatrixedPastillePoint.
        /// </summary>
        private static void DrawValueFrame(MeasureElementViewModelBase item, string value, SKCanvas canvas)
        {
            var xMargin = 2f.ToPhysicalPixel();
            var yMargin = 1f.ToPhysicalPixel();

            SKRect boundRect = new SKRect();
            // The measured bounds are relative to a baseline at the origin, so Top is negative and
            // Bottom holds the descent below the baseline.
            item.TextPaint.MeasureText(value, ref boundRect);

            float frameWidth = boundRect.Width + 2 * xMargin;
            float frameHeight = boundRect.Height + 2 * yMargin + boundRect.Bottom;

            float frameDownOffset = boundRect.Height + (float)ScaledShapesWidth / 2 + PastilleDistance + yMargin;

            bool pointOutOfBound = (item.MatrixedPastillePoint.Y + frameDownOffset) > canvas.LocalClipBounds.Bottom;

            if (pointOutOfBound)
                frameDownOffset = -((float)ScaledShapesWidth / 2) - yMargin - PastilleDistance - boundRect.Bottom;

            // Starting the text at pastille X minus MidX centres the glyphs horizontally on the
            // pastille, with the baseline at the pastille Y.
            var leftFrameX = item.MatrixedPastillePoint.X - boundRect.MidX;
            var pastilleY = item.MatrixedPastillePoint.Y;

            float frameLeftX = leftFrameX - xMargin;
            // The frame reaches from Height + yMargin above the baseline to Bottom + yMargin below
            // it. Example: Height 10, Bottom 2 and yMargin 1 give a frame from baseline − 11 to
            // baseline + 3, a height of 14.
            float frameTopY = pastilleY - boundRect.Height - yMargin;

            SKRect frameRect = SKRect.Create(frameLeftX, frameTopY, frameWidth, frameHeight);

            // Scale editor labels switch to the shared red border and text paints.
            bool value1 = item is ScaleEditor.EditScaleElementViewModel;

            var radius = 2f.ToPhysicalPixel();
            // The border is drawn first, then the translucent background on the same rectangle
            // over it.
            canvas.DrawRoundRect(frameRect, radius, radius, value1 ? ClickableFrameBorderPaint : item.StrokeBorderPaint);
            canvas.DrawRoundRect(frameRect, radius, radius, item.TagBackgroundPaint);

            canvas.DrawText(value, leftFrameX, pastilleY, value1 ? ClickableFrameTextPaint : item.TextPaint);

        }
        #endregion

        # region Draw 
        /// <summary>
        /// Alpha is 255 × opacity truncated to a byte, with opacity meant to lie between 0 and 1;
        /// .8 gives 204.
        /// </summary>
        public static SKPaint GetPaint(SKPaintStyle mode, Color color, float strokeWidth, double opacity = 1)
        {
            return new SKPaint
            {
                Style = mode,
                Color = color.ToSKColor().WithAlpha((byte) (255 * opacity)),
                StrokeWidth = strokeWidth,
                IsAntialias = true
            };
        }

        public static SKPaint GetPaint(SKPaintStyle mode, Color color, double opacity = 1)
        {
            return GetPaint(mode, color, _initialStrokeWidth, opacity);
        }

        /// <summary>
        /// Text size is 9 units on screens whose density exceeds 1 and 10 otherwise.
        /// </summary>
        public static SKPaint GetTextPaint(Color color, double opacity = 1)
        {
            return new SKPaint
            {
                Color = color.ToSKColor().WithAlpha((byte) (255 * opacity)),
                FakeBoldText = true,
                TextSize = DensityHelper.DensityAsFloat > 1 ? 9f.ToPhysicalPixel() : 10f.ToPhysicalPixel(),
                IsAntialias = true,
            };
        }

        /// <summary>
        /// Null or empty input draws nothing, and so does any element that is neither a surface nor
        /// a length.
        /// </summary>
        public static void DrawShapeOnCanvas(MeasureElementViewModelBase item, List<SKPoint> points, SKCanvas canvas)
        {
            if (item == null || points == null || !points.Any() || canvas == null)
                return;

            if (item is MeasureSurfaceElementViewModel surface)
                DrawSurfaceShapeOnCanvas(surface, points, canvas);
            else if (item is MeasureMeterElementViewModel segment)
                DrawMetreShapeOnCanvas(segment, points, canvas);
        }
        # endregion
    }
}
