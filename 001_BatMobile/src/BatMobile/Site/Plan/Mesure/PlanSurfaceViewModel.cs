/*
 * Lets the user trace a polygon over a plan and shows its area in square meters or square feet.
 * Taps go through TryAddPoint, which appends vertices while no new edge crosses an existing one
 * and closes the path when a tap lands near the first vertex. Drags go through GetTouchedPoint,
 * TryMovePoint and TryMoveSurface. Vertices are stored in plan coordinates and mapped to the
 * screen with TransformationMatrix for hit tests. UpdateSurface computes the area before the
 * centroid, which divides by it, and OnCanvasDrawingViewPaintSurface draws edges, fill, handles
 * and the area label at the centroid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SkiaSharp;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Skeleton.Users;
using BatMobile.Site.Decoupage.Model;
using SolbeRia.XForms.SDK.Controls.ReleaseNotes;
using BatMobile.Services;
using BatMobile.Skeleton.ReleaseNotes.IllustratedHelpPopup;

namespace BatMobile.Site.Plan.Mesure
{
    public class PlanSurfaceViewModel : PlanMesureViewModelBase
    {
        #region Attributes & Properties

        private double _surface;
        /// <summary>
        /// Signed shoelace area in plan coordinates; its sign follows the winding order, and the
        /// centroid formula depends on that sign.
        /// </summary>
        private double _pixelsSurface;
        /// <summary>
        /// Same area multiplied by the square of _planImageCanvasRatio, before conversion to real
        /// units.
        /// </summary>
        private double _scaledPixelSurface;
        private SKPoint _centroidPoint;

        private SKPaint _circlePaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Red };

        private SKPaint _emptyCirclePaintStroke = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Red, StrokeWidth = 4 };
        private SKPaint _emptyCirclePaintFill = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.White, StrokeWidth = 4 };

        private SKPaint _linePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Red, StrokeWidth = 6 };

        private SKPaint _fillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Red.WithAlpha(25) };

        private SKPaint _textBackgroundPaintStroke = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = 2, Color = SKColors.Red.WithAlpha(204) };
        private SKPaint _textBackgroundPaintFill = new SKPaint { Style = SKPaintStyle.Fill, StrokeWidth = 2, Color = SKColors.White.WithAlpha(204) };

        /// <summary>
        /// Edge width in screen pixels; it is divided by the zoom before drawing.
        /// </summary>
        private const float initialStrokeWidth = 6f; 

        /// <summary>
        /// Vertices in drawing order; moves find a vertex by value, not by reference.
        /// </summary>
        public List<SKPoint> _surfacePoints;

        /// <summary>
        /// Set once the polygon is closed; area, centroid, fill and label exist only then.
        /// </summary>
        public bool IsPathCompleted;
        /// <summary>
        /// When set, dragging a corner of a four-vertex polygon also moves its two neighbours to
        /// keep a rectangle.
        /// </summary>
        public bool IsRectangleShaped;

        public SKPoint FirstPoint => _surfacePoints.FirstOrDefault();

        #endregion

        #region Constructor

        public PlanSurfaceViewModel(PlanModel model) : base(model)
        {
            _surfacePoints = new List<SKPoint>();

            InfoMessage = Wording.Business.measureAreaInfo;

            MeasureUnits = new System.Collections.ObjectModel.ObservableCollection<MeasureUnitViewModel>
            {
                new MeasureUnitViewModel(MeasureUnit.SquareMeter),
                new MeasureUnitViewModel(MeasureUnit.SquareFoot)
            };
            CurrentUnit = MeasureUnits.First();
        }

        #endregion

        #region Calculations

        /// <summary>
        /// Uses the shoelace formula on a closed path only; the first vertex is appended so the
        /// closing edge is counted.
        /// </summary>
        private void ComputeSurface()
        {
            if (IsPathCompleted)
            {
                var newSurfacePoints = _surfacePoints.ToList();

                newSurfacePoints.Add(_surfacePoints.First());

                double total = 0;
                double scaledTotal = 0;
                double scaledSecondPart = 0;

                for (int i = 0; i < newSurfacePoints.Count - 1; i++)
                {
                    // For (0,0),(10,0),(10,10),(0,10) the terms are 0, 100, 100 and 0, so
                    // _pixelsSurface is 200 / 2 = 100.
                    total += (newSurfacePoints[i].X * newSurfacePoints[i + 1].Y) - (newSurfacePoints[i + 1].X * newSurfacePoints[i].Y);
                }

                _pixelsSurface = total / 2;

                for (int i = 0; i < newSurfacePoints.Count - 1; i++)
                {
                    scaledTotal += newSurfacePoints[i].X * newSurfacePoints[i + 1].Y;
                }

                for (int i = 0; i < newSurfacePoints.Count - 1; i++)
                {
                    scaledSecondPart += newSurfacePoints[i].Y * newSurfacePoints[i + 1].X;
                }

                // Area grows with the square of a length ratio, so the ratio is squared: with
                // ratio 2 the square above gives 400.
                _scaledPixelSurface = (scaledTotal - scaledSecondPart) / 2 * (_planImageCanvasRatio * _planImageCanvasRatio);

                // PlanScale squared converts scaled pixel area to square meters: with PlanScale
                // 20, 400 / 400 gives 1.
                double pixelPerSquareMeter = _planModel.ReservesPlan.PlanScale * _planModel.ReservesPlan.PlanScale;

                // The absolute value removes the winding sign before the unit conversion.
                _surface = CurrentUnit.GetValue(Math.Abs(_scaledPixelSurface / pixelPerSquareMeter));
            }
        }

        private void ComputeCentroidPoint()
        {
            if (IsPathCompleted)
            {
                float cx;
                float cy;

                // The polygon centroid formula divides by the signed _pixelsSurface, whose sign
                // cancels that of the totals, so the winding order does not matter. For the square
                // above totalX is 3000 and cx = 3000 / (6 * 100) = 5.
                if (_surfacePoints.Count > 3)
                {
                    var newSurfacePoints = _surfacePoints.ToList();

                    newSurfacePoints.Add(_surfacePoints.First());

                    double totalX = 0;
                    for (int i = 0; i < newSurfacePoints.Count - 1; i++)
                    {
                        totalX += (newSurfacePoints[i].X + newSurfacePoints[i + 1].X) * ((newSurfacePoints[i].X * newSurfacePoints[i + 1].Y) - (newSurfacePoints[i + 1].X * newSurfacePoints[i].Y));
                    }

                    cx = (float)((1 / (6 * _pixelsSurface)) * totalX);


                    double totalY = 0;
                    for (int i = 0; i < newSurfacePoints.Count - 1; i++)
                    {
                        totalY += (newSurfacePoints[i].Y + newSurfacePoints[i + 1].Y) * ((newSurfacePoints[i].X * newSurfacePoints[i + 1].Y) - (newSurfacePoints[i + 1].X * newSurfacePoints[i].Y));
                    }

                    cy = (float)((1 / (6 * _pixelsSurface)) * totalY);
                }
                else
                {
                    // A closed path has at least three vertices, and a triangle's centroid is the
                    // mean of its vertices.
                    cx = (_surfacePoints[0].X + _surfacePoints[1].X + _surfacePoints[2].X) / 3;
                    cy = (_surfacePoints[0].Y + _surfacePoints[1].Y + _surfacePoints[2].Y) / 3;
                }

                _centroidPoint = new SKPoint((float)cx, (float)cy);
            }
        }

        /// <summary>
        /// Sign of the cross product of p1→p2 and p2→p3: 0 when collinear, 1 or 2 for the two
        /// opposite turns.
        /// </summary>
        private int GetOrientation(SKPoint p1, SKPoint p2, SKPoint p3)
        {
            var o = (p2.Y - p1.Y) * (p3.X - p2.X) - (p2.X - p1.X) * (p3.Y - p2.Y);
            if (o == 0)
                return 0;
            return o > 0 ? 1 : 2;
        }

        private bool DoSegmentsIntersect(SKPoint p1, SKPoint p2, SKPoint p3, SKPoint p4)
        {
            var orientation1 = GetOrientation(p1, p2, p3);
            var orientation2 = GetOrientation(p1, p2, p4);
            var orientation3 = GetOrientation(p3, p4, p1);
            var orientation4 = GetOrientation(p3, p4, p2);

            // Proper crossing: each segment's endpoints lie on opposite sides of the other
            // segment.
            if (orientation1 != orientation2 && orientation3 != orientation4)
                return true;
            else
            {
                // Collinear cases: an endpoint lying on the other segment counts as an
                // intersection.
                if (orientation1 == 0 && OnSegment(p1, p2, p3))
                    return true;
                else if (orientation2 == 0 && OnSegment(p1, p2, p4))
                    return true;
                else if (orientation3 == 0 && OnSegment(p3, p4, p1))
                    return true;
                else if (orientation4 == 0 && OnSegment(p3, p4, p2))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks only the bounding box, which suffices because it is called only for collinear
        /// points.
        /// </summary>
        private bool OnSegment(SKPoint p1, SKPoint p2, SKPoint p3)
        {
            if (p3.X <= Math.Max(p1.X, p2.X) && p3.X >= Math.Min(p1.X, p2.X) &&
                    p3.Y <= Math.Max(p1.Y, p2.Y) && p3.Y >= Math.Min(p1.Y, p2.Y))
                return true;

            return false;
        }

        #endregion

        #region Points moves

        /// <summary>
        /// A move is allowed only if every shifted vertex stays inside PlanRect; otherwise nothing
        /// moves.
        /// </summary>
        private bool CanMoveSurface(float xShift, float yShift)
        {
            foreach (var SKPoint in _surfacePoints)
            {
                var potentialShift = new SKPoint(SKPoint.X + xShift, SKPoint.Y + yShift);

                if (!PlanRect.Contains(potentialShift))
                    return false;
            }

            return true;
        }

        private void MoveSurface(float xShift, float yShift)
        {
            if (IsPathCompleted)
            {
                for (var i = 0; i < _surfacePoints.Count; i++)
                {
                    var previous = _surfacePoints[i];
                    MovePoint(previous, new SKPoint(_surfacePoints[i].X + xShift, previous.Y + yShift));
                }

                // A translation keeps the area unchanged, so only the centroid is recomputed.
                ComputeCentroidPoint();
            }
        }

        private void MovePoint(SKPoint initialPoint, SKPoint newPoint)
        {
            // Replacing in place keeps vertex order, and so the edges; an unknown point is
            // ignored.
            int index = _surfacePoints.IndexOf(initialPoint);
            if (index >= 0)
            {
                _surfacePoints.RemoveAt(index);
                _surfacePoints.Insert(index, newPoint);
            }
        }

        private void MoveLongPressedCorner(SKPoint initialPoint, SKPoint newPoint)
        {
            if (_surfacePoints.Count == 4)
            {
                int index = _surfacePoints.IndexOf(initialPoint);

                if (index >= 0)
                {
                    MovePoint(initialPoint, newPoint);

                    // The +4 wraps index 0's previous neighbour to 3 instead of -1; corner3 is the
                    // opposite corner and stays fixed.
                    var corner1 = ((index - 1) % 4 + 4) % 4;
                    var corner2 = (index + 1) % 4;
                    var corner3 = (index + 2) % 4;

                    // Example: (0,0),(10,0),(10,5),(0,5) with corner 0 dragged to (2,1) moves
                    // corner 3 to (2,5) and corner 1 to (10,1), a rectangle against the fixed
                    // (10,5).
                    MovePoint(_surfacePoints[corner1], new SKPoint(newPoint.X, _surfacePoints[corner3].Y));
                    MovePoint(_surfacePoints[corner2], new SKPoint(_surfacePoints[corner3].X, newPoint.Y));

                    UpdateSurface();
                }
            }
        }

        #endregion

        #region Actions

        protected override async System.Threading.Tasks.Task ShowHelpPopup()
        {
            ReleaseViewModel releaseViewModel = new ReleaseViewModel(new ReleaseNote
            {
                Titre = Wording.Business.measureArea,
                Infos = new List<ReleaseNoteInfo>
                {
                    new ReleaseNoteInfo { Text = Wording.Business.measureAreaHelp1 },
                    new ReleaseNoteInfo { Text = Wording.Business.measureAreaHelp2 },
                    new ReleaseNoteInfo { Text = Wording.Business.measureAreaHelp3 },
                    new ReleaseNoteInfo { Text = Wording.Business.measureHelp1 },
                    new ReleaseNoteInfo { Text = Wording.Business.measureHelp2 },
                },
                VideoPath = "https://media.example/videos/plan_surface_demo.mp4",
                ImagePath = string.Empty,
                AnimationFile = string.Empty
            }, false);

            await DisplayPopupService.Instance.PushPopupAsync(new IllustratedHelpPopup(new IllustratedHelpViewModel(releaseViewModel)));
        }

        #endregion

        #region Methods

        /// <summary>
        /// The touch point is in screen coordinates, so each vertex is mapped first. The vertex is
        /// returned as stored, so it can be passed back to TryMovePoint as initialPoint.
        /// </summary>
        public SKPoint? GetTouchedPoint(SKPoint point, float margin = 40f)
        {
            foreach (var SKPoint in _surfacePoints)
            {
                if (SKPoint.Distance(TransformationMatrix.MapPoint(SKPoint), point) < margin)
                {
                    return SKPoint;
                }
            }

            return null;
        }

        public bool IsPointInsideSurface(SKPoint point)
        {
            // Ray casting in screen coordinates: each edge crossed by a horizontal ray toward
            // smaller X flips the result, so an odd count means inside.
            if (IsPathCompleted)
            {
                int count = _surfacePoints.Count;
                var xSKPoints = _surfacePoints.Select(p => TransformationMatrix.MapPoint(p).X).ToArray();
                var ySKPoints = _surfacePoints.Select(p => TransformationMatrix.MapPoint(p).Y).ToArray();
                int j = count - 1;
                bool result = false;

                for (int i = 0; i < count; i++)
                {
                    // The half-open test counts a vertex on the ray once and skips horizontal
                    // edges, so the division below never has a zero denominator.
                    if ((ySKPoints[i] < point.Y && ySKPoints[j] >= point.Y) || (ySKPoints[j] < point.Y && ySKPoints[i] >= point.Y))
                    {
                        if (xSKPoints[i] + (point.Y - ySKPoints[i]) / (ySKPoints[j] - ySKPoints[i]) * (xSKPoints[j] - xSKPoints[i]) < point.X)
                        {
                            result = !result;
                        }
                    }

                    j = i;
                }

                return result;
            }

            return false;
        }

        public bool TryMovePoint(SKPoint initialPoint, SKPoint newPoint)
        {
            // A target rejected by IsPointOnPlan leaves the shape unchanged and returns false.
            if (IsPointOnPlan(newPoint))
            {
                if (IsRectangleShaped)
                {
                    MoveLongPressedCorner(initialPoint, newPoint);
                }
                else
                {
                    MovePoint(initialPoint, newPoint);
                }

                // An open path has no area, so only a closed one is recomputed.
                if (IsPathCompleted)
                {
                    UpdateSurface();
                }

                return true;
            }

            return false;
        }

        public bool TryMoveSurface(float xShift, float yShift)
        {
            if (CanMoveSurface(xShift, yShift))
            {
                MoveSurface(xShift, yShift);
                return true;
            }

            return false;
        }

        public bool IsSegmentValid(SKPoint p1, SKPoint p2)
        {
            var newSurfacePoints = _surfacePoints.ToList();

            if (IsPathCompleted)
            {
                newSurfacePoints.Add(_surfacePoints.First());
            }

            for (int i = 0; i < newSurfacePoints.Count - 1; i++)
            {
                // Edges sharing an endpoint with the candidate segment always meet it at that
                // vertex, so they are skipped.
                if (p1 != newSurfacePoints[i] && p2 != newSurfacePoints[i + 1] && p2 != newSurfacePoints[i] && p1 != newSurfacePoints[i + 1])
                {
                    if (DoSegmentsIntersect(p1, p2, newSurfacePoints[i], newSurfacePoints[i + 1]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public bool IsSurfaceValid()
        {
            var newSurfacePoints = _surfacePoints.ToList();

            if (IsPathCompleted)
            {
                newSurfacePoints.Add(_surfacePoints.First());
            }

            // Each edge is tested against the others; the closing edge is included only once the
            // path is closed.
            for (int i = 0; i < newSurfacePoints.Count - 1; i++)
            {
                if (!IsSegmentValid(newSurfacePoints[i], newSurfacePoints[i + 1]))
                    return false;
            }

            return true;
        }

        public override void Reset()
        {
            _surfacePoints.Clear();

            IsPathCompleted = false;
            IsRectangleShaped = false;
        }

        public void TryAddPoint(SKPoint point)
        {
            // A tap after closing starts a new polygon, with that tap as its first vertex.
            if (IsPathCompleted)
            {
                Reset();
            }

            // A tap whose edge from the last vertex would cross an existing edge is ignored.
            if (_surfacePoints.Any() && IsSegmentValid(_surfacePoints.Last(), point))
            {
                // A tap within 20 units of the first vertex closes the path instead of adding a
                // vertex, once at least three vertices exist; with fewer it is dropped.
                if (SKPoint.Distance(point, _surfacePoints[0]) < 20)
                {
                    if (_surfacePoints.Count > 2)
                    {
                        IsPathCompleted = true;

                        UpdateSurface();
                    }
                }
                else
                {
                    _surfacePoints.Add(point);
                }
            }
            else if (!_surfacePoints.Any())
            {
                _surfacePoints.Add(point);
            }
        }

        /// <summary>
        /// Order matters: the centroid uses the area computed just before.
        /// </summary>
        public void UpdateSurface()
        {
            ComputeSurface();
            ComputeCentroidPoint();
        }

        #endregion

        public override void OnCanvasDrawingViewPaintSurface(SKSurface surface, SKImageInfo info)
        {
            var canvas = surface.Canvas;

            canvas.Clear();

            canvas.SetMatrix(TransformationMatrix);
            // Dividing by the zoom keeps edges 6 pixels wide on screen, e.g. 3 units at zoom 2.
            _linePaint.StrokeWidth = initialStrokeWidth / TransformationMatrix.ScaleX;

            for (int i = 0; i < _surfacePoints.Count; i++)
            {
                // Index 0 draws the closing edge from the last vertex, only on a closed path;
                // every other index draws the edge from its predecessor.
                if (i == 0 && IsPathCompleted)
                {
                    canvas.DrawLine(_surfacePoints[(_surfacePoints.Count) - 1].X, _surfacePoints[(_surfacePoints.Count) - 1].Y, _surfacePoints[i].X, _surfacePoints[i].Y, _linePaint);
                }
                else if (i > 0)
                {
                    canvas.DrawLine(_surfacePoints[i - 1].X, _surfacePoints[i - 1].Y, _surfacePoints[i].X, _surfacePoints[i].Y, _linePaint);
                }
            }

            if (IsPathCompleted)
            {
                var path = new SKPath();
                path.MoveTo(_surfacePoints[0].X, _surfacePoints[0].Y);

                for (int i = 1; i < _surfacePoints.Count; i++)
                {
                    path.LineTo(_surfacePoints[i].X, _surfacePoints[i].Y);
                }
                path.LineTo(_surfacePoints[0].X, _surfacePoints[0].Y);

                canvas.DrawPath(path, _fillPaint);
            }

            // scale lies halfway between 1 and the zoom, so handles shrink only partly: at zoom 3
            // scale is 2 and a filled handle has radius 6 units, 18 pixels on screen.
            var scale = TransformationMatrix.ScaleX + (1 - TransformationMatrix.ScaleX) / 2;

            for (int i = 0; i < _surfacePoints.Count; i++)
            {
                // The first vertex of an open path is a white disc with a red ring, marking where
                // a tap closes the polygon.
                if (i > 0 || IsPathCompleted)
                {
                    canvas.DrawCircle(_surfacePoints[i].X, _surfacePoints[i].Y, 12 / scale, _circlePaint);
                }
                else
                {
                    canvas.DrawCircle(_surfacePoints[i].X, _surfacePoints[i].Y, 10 / scale, _emptyCirclePaintStroke);
                    canvas.DrawCircle(_surfacePoints[i].X, _surfacePoints[i].Y, 10 / scale, _emptyCirclePaintFill);
                }
            }

            if (IsPathCompleted)
            {
                var surfaceValue = $"{this._surface}{CurrentUnit.Symbole}";

                SKRect textDimension = new SKRect();
                textPaint.MeasureText(surfaceValue, ref textDimension);
                var firstPoint = _surfacePoints.OrderBy(p => p.X + p.Y).First();
                var secondPoint = _surfacePoints.OrderByDescending(p => p.X + p.Y).First();

                // Subtracting the text bounds' midpoint centers the label on the centroid.
                var textX = _centroidPoint.X - textDimension.MidX;
                var textY = _centroidPoint.Y - textDimension.MidY;

                // The translucent background is drawn as stroke, then fill, before the text goes
                // on top.
                canvas.DrawRoundRect(textX - 5, (textY - textDimension.Height) - 2, textDimension.Width + 10, textDimension.Height + 10, 5, 5, _textBackgroundPaintStroke);
                canvas.DrawRoundRect(textX - 5, (textY - textDimension.Height) - 2, textDimension.Width + 10, textDimension.Height + 10, 5, 5, _textBackgroundPaintFill);
                canvas.DrawText(surfaceValue, textX, textY, textPaint);
            }
        }
    }
}
