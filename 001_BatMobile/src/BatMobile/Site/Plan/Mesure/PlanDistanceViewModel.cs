/*
 * Keeps a one- or two-point distance measurement on a plan image and draws it on a Skia canvas
 * with end ticks and a length label. StartPoint and EndPoint are stored in plan coordinates, and
 * TransformationMatrix maps them to the screen both when drawing and when hit-testing. Callers use
 * IsPointOnSegment to detect a touch on the line, TryMovePoint or TryMoveSegment to drag it, and
 * Reset to clear it. A single point draws as a lone tick; a second point adds the line and its
 * converted length.
 */
using System;
using System.Collections.Generic;
using BatMobile.Services;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Controls.ReleaseNotes;
using BatMobile.Skeleton.ReleaseNotes.IllustratedHelpPopup;
using BatMobile.Site.Decoupage.Model;
using Newtonsoft.Json;
using SkiaSharp;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.Mesure
{
    public class PlanDistanceViewModel : PlanMesureViewModelBase
    {
        /// <summary>
        /// Target stroke width in screen pixels. Drawing divides it by ScaleX so the line keeps the
        /// same on-screen width at any zoom; at ScaleX 2 the stroke is 4 plan units, which shows as
        /// 8 pixels.
        /// </summary>
        const float initialStrokeWidth = 8;

        /// <summary>
        /// Null means the point is not placed. EndPoint is only drawn when StartPoint is also set.
        /// </summary>
        public SKPoint? StartPoint { get; set; }
        public SKPoint? EndPoint { get; set; }

        private SKPaint _fillPaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Red,
            StrokeWidth = initialStrokeWidth
        };

        /// <summary>
        /// Drawn first with a 2-unit red StrokeAndFill. The white fill below reuses the same
        /// rectangle, so about one unit of red stays visible outside it as a border.
        /// </summary>
        private SKPaint _textBackgroundPaintStroke = new SKPaint
        {
            Style = SKPaintStyle.StrokeAndFill,
            StrokeWidth = 2,
            Color = SKColors.Red
        };

        private SKPaint _textBackgroundPaintFill = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            StrokeWidth = 2,
            Color = SKColors.White
        };

        public PlanDistanceViewModel(PlanModel model) : base(model)
        {
            InfoMessage = Wording.Business.measureDistanceInfo;

            // The unit list offered to the user. CurrentUnit starts on the first entry, meters.
            MeasureUnits = new ObservableCollection<MeasureUnitViewModel>
            {
                new MeasureUnitViewModel(MeasureUnit.Meter),
                new MeasureUnitViewModel(MeasureUnit.Centimeter),
                new MeasureUnitViewModel(MeasureUnit.Foot),
                new MeasureUnitViewModel(MeasureUnit.Inch)
            };

            CurrentUnit = MeasureUnits.First();
        }

        /// <summary>
        /// Rotates about the origin by angle radians using the standard 2D rotation. For example,
        /// (0,-25) at PI/2 becomes (25,0).
        /// </summary>
        private void RotatePoint(ref SKPoint point, double angle)
        {
            float x = (float)(point.X * Math.Cos(angle) - point.Y * Math.Sin(angle));
            float y = (float)(point.X * Math.Sin(angle) + point.Y * Math.Cos(angle));

            point.X = x;
            point.Y = y;
        }

        protected override async Task ShowHelpPopup()
        {
            var release = new ReleaseNote
            {
                Titre = Wording.Business.measureDistance,
                Infos = new List<ReleaseNoteInfo>
                {
                    new ReleaseNoteInfo { Text = Wording.Business.measureDistanceHelp1 },
                    new ReleaseNoteInfo { Text = Wording.Business.measureDistanceHelp2 },
                    new ReleaseNoteInfo { Text = Wording.Business.measureDistanceHelp3 },
                    new ReleaseNoteInfo { Text = Wording.Business.measureHelp1 },
                    new ReleaseNoteInfo { Text = Wording.Business.measureHelp2 }
                },
                VideoPath = $"https://assets.example/videos/app/plan_distance_demo.mp4",
                AnimationFile = string.Empty,
                ImagePath = string.Empty
            };
            await DisplayPopupService.Instance.PushPopupAsync(new IllustratedHelpPopup(new IllustratedHelpViewModel(new ReleaseViewModel(release, false))));
        }

        /// <summary>
        /// Uses the triangle inequality. The two distances from the touch to the mapped ends exceed
        /// the segment length only when the touch is off the line. For a segment (0,0)-(100,0), a
        /// touch at (50,30) gives 58.3+58.3-100 = 16.6, which is a hit; a touch at (50,40) gives
        /// 28.1, which misses. The accepted area is an ellipse around the segment.
        /// </summary>
        public bool IsPointOnSegment(SKPoint point, float margin = 25)
        {
            if (StartPoint.HasValue && StartPoint.HasValue && EndPoint.HasValue && EndPoint.HasValue)
            {
                SKPoint transformedPoint = TransformationMatrix.MapPoint(StartPoint.Value);
                SKPoint transformedEndPoint = TransformationMatrix.MapPoint(EndPoint.Value);
                float dxy1 = SKPoint.Distance(transformedPoint, point);
                float dxy2 = SKPoint.Distance(point, transformedEndPoint);
                float dxy = SKPoint.Distance(transformedPoint, transformedEndPoint);
                return dxy1 + dxy2 - dxy < margin;

            }

            return false;
        }

        /// <summary>
        /// initialPoint must exactly equal a stored point. StartPoint is tested first, so if both
        /// points are equal, only the start moves. The method returns false, with nothing changed,
        /// if initialPoint is null, the new point fails IsPointOnPlan, or no stored point matches.
        /// </summary>
        public bool TryMovePoint(SKPoint? initialPoint, SKPoint newPoint)
        {
            if (initialPoint.HasValue && IsPointOnPlan(newPoint))
            {
                if (StartPoint == initialPoint)
                {
                    StartPoint = newPoint;
                    return true;
                }

                if (EndPoint == initialPoint)
                {
                    EndPoint = newPoint;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves both points together only when both exist and both targets pass IsPointOnPlan;
        /// otherwise both stay where they were.
        /// </summary>
        public bool TryMoveSegment(SKPoint newStartPoint, SKPoint newEndPoint)
        {
            if (StartPoint.HasValue &&
                EndPoint.HasValue &&
                IsPointOnPlan(newStartPoint) &&
                IsPointOnPlan(newEndPoint))
            {
                StartPoint = newStartPoint;
                EndPoint = newEndPoint;
                return true;
            }

            return false;
        }

        public override void Reset()
        {
            StartPoint = null;
            EndPoint = null;
        }

        public override void OnCanvasDrawingViewPaintSurface(SKSurface surface, SKImageInfo info)
        {
            SKCanvas canvas = surface.Canvas;
            double angle = 0;

            canvas.Clear();

            // With the matrix set, everything after this is drawn in plan coordinates.
            canvas.SetMatrix(TransformationMatrix);

            if (StartPoint.HasValue)
            {
                SKPoint startPoint = StartPoint.Value;

                SKPath path = new SKPath();

                if (EndPoint.HasValue)
                {
                    SKPoint endPoint = EndPoint.Value;

                    // This point shares the end's X and the start's Y, forming a right triangle. c
                    // is the horizontal leg, a is the segment and b is the vertical leg.
                    var zeroPoint = new SKPoint(endPoint.X, startPoint.Y);

                    var c = SKPoint.Distance(startPoint, zeroPoint);

                    //Si on a un angle de 90°
                    if (c == 0)
                    {
                        angle = Math.PI / 2;
                    }
                    else
                    {
                        // The law of cosines gives the segment's angle from the horizontal, from 0
                        // to PI/2. For a start at (0,0) and an end at (30,40):
                        // (900+2500-1600)/(2*30*50) = 0.6, and acos of that is about 0.93 rad.
                        var a = SKPoint.Distance(startPoint, endPoint);
                        var b = SKPoint.Distance(endPoint, zeroPoint);
                        angle = Math.Acos((c * c + a * a - b * b) / (2f * c * a));
                    }

                    // In y-down screen space, a segment going up-right or down-left slopes the
                    // other way, so the angle is negated to follow its real direction.
                    if ((startPoint.X < endPoint.X && startPoint.Y > endPoint.Y) || (startPoint.X > endPoint.X && startPoint.Y < endPoint.Y))
                    {
                        angle = -angle;
                    }

                    SKPoint p1, p2;

                    // A vertical 50-unit tick centered on the origin. Rotating it by the segment
                    // angle makes it perpendicular to the line before it is placed at both ends.
                    p1 = new SKPoint(0, -25);
                    p2 = new SKPoint(0, 25);
                    RotatePoint(ref p1, angle);
                    RotatePoint(ref p2, angle);

                    path.MoveTo(startPoint.X + p1.X, startPoint.Y + p1.Y);
                    path.LineTo(startPoint.X + p2.X, startPoint.Y + p2.Y);

                    path.MoveTo(startPoint.X, startPoint.Y);
                    path.LineTo(endPoint.X, endPoint.Y);

                    path.MoveTo(endPoint.X + p1.X, endPoint.Y + p1.Y);
                    path.LineTo(endPoint.X + p2.X, endPoint.Y + p2.Y);

                    path.Close();

                    _fillPaint.StrokeWidth = initialStrokeWidth / TransformationMatrix.ScaleX;

                    canvas.DrawPath(path, _fillPaint);

                    // Converts the plan-unit length with the base class's image/canvas ratio, the
                    // plan scale and the selected unit. The value uses default number formatting
                    // followed by the unit symbol.
                    float distance = SKPoint.Distance(startPoint, endPoint) * _planImageCanvasRatio;
                    double value = CurrentUnit.GetValue(distance / _planModel.ReservesPlan.PlanScale);
                    string text = $"{value}{CurrentUnit.Symbole}";

                    SKRect textBounds = new SKRect();
                    textPaint.MeasureText(text, ref textBounds);

                    SKPoint textPoint;
                    double angleAbs = Math.Abs(angle);

                    // An angle under 1 rad counts as mostly horizontal. If such a segment is
                    // shorter than the label width plus 30, the label is lifted 50 above the
                    // midpoint. A steep, short segment puts the label above its upper endpoint,
                    // the one with the smaller Y. Any other segment centers the label on the
                    // midpoint.
                    if (angleAbs < 1 && distance < (textBounds.Width + 30))
                    {
                        var middlePoint = new SKPoint((endPoint.X + startPoint.X) / 2, (endPoint.Y + startPoint.Y) / 2);
                        textPoint = new SKPoint(middlePoint.X, middlePoint.Y - 50);
                    }
                    else if (angleAbs >= 1 && distance < (textBounds.Height + 30))
                    {
                        SKPoint topPoint = (startPoint.Y < endPoint.Y) ? startPoint : endPoint;
                        textPoint = new SKPoint(topPoint.X, topPoint.Y - textBounds.Height - 10);
                    }
                    else
                    {
                        textPoint = new SKPoint((endPoint.X + startPoint.X) / 2, (endPoint.Y + startPoint.Y) / 2);
                    }

                    // Subtracting the bounds' center centers the text on textPoint. The rectangle
                    // adds 5 units of padding on each side of the text.
                    float drawTextX = textPoint.X - textBounds.MidX;
                    float drawTextY = textPoint.Y - textBounds.MidY;
                    float drawRectX = drawTextX - 5;
                    float drawRectY = drawTextY - textBounds.Height - 2;
                    canvas.DrawRoundRect(drawRectX, drawRectY, textBounds.Width + 10, textBounds.Height + 10, 5, 5, _textBackgroundPaintStroke);
                    canvas.DrawRoundRect(drawRectX, drawRectY, textBounds.Width + 10, textBounds.Height + 10, 5, 5, _textBackgroundPaintFill);
                    canvas.DrawText(text, drawTextX, drawTextY, textPaint);
                }
                else
                {
                    // With only the start placed, a plain vertical tick marks it, with no label.
                    path.MoveTo(startPoint.X, startPoint.Y - 25);
                    path.LineTo(startPoint.X, startPoint.Y + 25);
                    path.Close();

                    _fillPaint.StrokeWidth = initialStrokeWidth / TransformationMatrix.ScaleX;

                    canvas.DrawPath(path, _fillPaint);
                }
            }
        }
    }
}
