using System;
using System.Collections.Generic;
using SkiaSharp;
using SolbeRia.Annotations.Helpers;
using SolbeRia.Annotations.Style;

namespace SolbeRia.Annotations.Tools
{
    /// <summary>
    /// One annotation: its path (in the coordinates it was drawn in), the matrix placing it on the
    /// image, its colours and its touches when selected. Stroke and text sizes are in canvas pixels.
    /// </summary>
    public class SKPathContainer
    {
        /// <summary>
        /// Distance (in dp) within which a touch hits a stroke.
        /// </summary>
        public const float TouchTolerance = 10;

        private readonly Dictionary<long, SKPoint> _touches = new Dictionary<long, SKPoint>();
        private SKPoint _firstPoint;
        private SKPoint _lastPoint;
        private SKRect _contours;

        public SKPathContainer(int id, SKPath path, SKPaint paint)
        {
            Id = id;
            Path = path;
            Paint = paint;
        }

        public int Id { get; }

        public SKPath Path { get; }

        public SKPaint Paint { get; set; }

        public AnnotationToolType Tool { get; set; }

        public SKColor InternalColor { get; set; }

        public SKColor ExternalColor { get; set; }

        public SKColor BackgroundColor { get; set; }

        public byte Alpha { get; set; } = 255;

        public float StrokeSize
        {
            get => Paint.StrokeWidth;
            set => Paint.StrokeWidth = value;
        }

        /// <summary>
        /// Gets the matrix from the path's coordinates to the canvas (before the global zoom).
        /// </summary>
        public SKMatrix Matrix { get; private set; } = SKMatrix.Identity;

        /// <summary>
        /// Gets or sets the rotation (in radians) that the matrix applies, which text follows.
        /// </summary>
        public float CurrentAngle { get; set; }

        public bool IsSelected { get; set; }

        public SKColor AppliedInternalColor => ApplyAlpha(InternalColor);

        public SKColor AppliedExternalColor => ApplyAlpha(ExternalColor);

        public SKColor AppliedBackgroundColor => ApplyAlpha(BackgroundColor);

        private SKColor ApplyAlpha(SKColor color) => color.WithAlpha((byte)(color.Alpha * Alpha / 255));

        public void SetMatrix(SKMatrix matrix)
        {
            Matrix = matrix;
            UpdateManipulationContours();
        }

        public void InitFirstPoint(SKPoint point)
        {
            _firstPoint = point;
            Path.MoveTo(point);
        }

        /// <summary>
        /// Rebuilds a shape or text box from its first point to <paramref name="lastPoint"/>, or to
        /// the path's last point, or (<paramref name="fromPath"/> false) to the last point it had.
        /// Other paths are left as drawn.
        /// </summary>
        public void ConvertShapeAnnot(SKPoint? lastPoint = null, bool fromPath = true)
        {
            if (!Tool.IsShapeTool() && !Tool.IsTextTool())
            {
                return;
            }

            _lastPoint = lastPoint ?? (fromPath ? Path.LastPoint : _lastPoint);
            SKRect rect = new SKRect(_firstPoint.X, _firstPoint.Y, _lastPoint.X, _lastPoint.Y).Standardized;
            Path.Reset();
            switch (Tool)
            {
                case AnnotationToolType.Line:
                case AnnotationToolType.Arrow:
                    Path.MoveTo(_firstPoint);
                    Path.LineTo(_lastPoint);
                    if (Tool == AnnotationToolType.Arrow)
                    {
                        // Head: two strokes of 4 stroke sizes at 30° on each side of the line.
                        double angle = Math.Atan2(_lastPoint.Y - _firstPoint.Y, _lastPoint.X - _firstPoint.X);
                        float length = StrokeSize * 4;
                        Path.MoveTo(_lastPoint.X - length * (float)Math.Cos(angle - Math.PI / 6), _lastPoint.Y - length * (float)Math.Sin(angle - Math.PI / 6));
                        Path.LineTo(_lastPoint);
                        Path.LineTo(_lastPoint.X - length * (float)Math.Cos(angle + Math.PI / 6), _lastPoint.Y - length * (float)Math.Sin(angle + Math.PI / 6));
                    }
                    break;
                case AnnotationToolType.Ellipse:
                    Path.AddOval(rect);
                    break;
                default:
                    Path.AddRect(rect);
                    break;
            }
        }

        /// <summary>
        /// Draws the annotation; <paramref name="matrix"/> replaces its own, <paramref name="angle"/>
        /// (in degrees) is the rotation added to text by that matrix.
        /// </summary>
        public void Draw(SKCanvas canvas, SKPaint paint = null, SKMatrix? matrix = null, float angle = 0)
        {
            PathContainerHelper.DrawPath(canvas, new PathDrawInfos(Path, paint ?? Paint, matrix ?? Matrix,
                CurrentAngle + (float)ManipulationHelper.DegreeToRad(angle), (this as TextSKPathContainer)?.Text,
                AppliedInternalColor, AppliedExternalColor, AppliedBackgroundColor, (this as TextSKPathContainer)?.IsUnderlined ?? false, Tool));
        }

        /// <summary>
        /// Draws the path being drawn, as it is in screen pixels, in its outline colour.
        /// </summary>
        public void DrawProgress(SKCanvas canvas, SKPaint paint)
        {
            paint.Color = AppliedExternalColor;
            canvas.DrawPath(Path, paint);
        }

        /// <summary>
        /// Recomputes the frame around the selected annotation.
        /// </summary>
        public void UpdateManipulationContours()
        {
            _contours = Matrix.MapRect(Path.Bounds);
            _contours.Inflate(StrokeSize / 2 + TouchTolerance * StyleParameters.Density, StrokeSize / 2 + TouchTolerance * StyleParameters.Density);
        }

        /// <summary>
        /// Draws the dashed frame of the selected annotation through the global matrix.
        /// </summary>
        public void DrawContours(SKCanvas canvas, SKMatrix globalMatrix)
        {
            using (SKPaint paint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.DodgerBlue, StrokeWidth = 2 * StyleParameters.Density, IsAntialias = true })
            using (paint.PathEffect = SKPathEffect.CreateDash(new[] { 10 * StyleParameters.Density, 5 * StyleParameters.Density }, 0))
            {
                canvas.DrawRect(globalMatrix.MapRect(_contours), paint);
            }
        }

        /// <summary>
        /// Tells whether the point hits the frame of the annotation or, with
        /// <paramref name="inContours"/> false, the annotation itself.
        /// </summary>
        public bool HitTest(SKPoint point, bool inContours = true)
        {
            if (inContours)
            {
                return _contours.Contains(point);
            }

            using (SKPath outline = GetOutline())
            {
                return outline.Contains(point.X, point.Y);
            }
        }

        /// <summary>
        /// Tells whether the eraser stroke from <paramref name="previousPoint"/> to
        /// <paramref name="point"/> crosses the annotation.
        /// </summary>
        public bool CanBeErased(SKPoint point, SKPoint previousPoint)
        {
            using (SKPath outline = GetOutline())
            using (SKPath segment = new SKPath())
            using (SKPaint paint = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = 1, StrokeCap = SKStrokeCap.Round })
            {
                segment.MoveTo(previousPoint);
                segment.LineTo(point);
                using (SKPath eraser = paint.GetFillPath(segment))
                using (SKPath crossing = outline.Op(eraser, SKPathOp.Intersect))
                {
                    return crossing != null && !crossing.IsEmpty;
                }
            }
        }

        /// <summary>
        /// Area covered by the annotation on the canvas: the box of a text, the inside of a filled
        /// shape, else the stroke widened by the touch tolerance.
        /// </summary>
        private SKPath GetOutline()
        {
            SKPath path = new SKPath(Path);
            path.Transform(Matrix);
            if (Tool.IsTextTool() || InternalColor.Alpha > 0)
            {
                return path;
            }

            using (path)
            using (SKPaint paint = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = StrokeSize + TouchTolerance * StyleParameters.Density, StrokeCap = SKStrokeCap.Round, StrokeJoin = SKStrokeJoin.Round })
            {
                return paint.GetFillPath(path);
            }
        }

        public bool AnyCurrentTouches() => _touches.Count > 0;

        /// <summary>
        /// One finger moves the selected annotation, two fingers scale it. A move that would take
        /// its centre out of the drawing rect is refused.
        /// </summary>
        public void ManageTouch(long touchId, TouchType touchType, SKPoint point, SKRect drawingRect)
        {
            SKMatrix matrix = Matrix.PostConcat(ManipulationHelper.ManageTouch(_touches, touchId, touchType, point));
            SKRect bounds = matrix.MapRect(Path.Bounds);
            if (drawingRect.Contains(bounds.MidX, bounds.MidY))
            {
                SetMatrix(matrix);
            }
        }

        /// <summary>
        /// Turns the annotation a quarter turn clockwise about its centre.
        /// </summary>
        public void Simulate90Rotation()
        {
            SKRect bounds = Matrix.MapRect(Path.Bounds);
            SetMatrix(Matrix.PostConcat(SKMatrix.CreateRotationDegrees(90, bounds.MidX, bounds.MidY)));
            CurrentAngle += (float)(Math.PI / 2);
        }
    }
}
