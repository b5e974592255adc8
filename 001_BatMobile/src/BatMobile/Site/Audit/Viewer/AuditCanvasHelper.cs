/*
 * Draws audit plan elements on a SkiaSharp canvas: single markers (pastilles), surface polygons
 * and measured polylines. DrawShapeOnCanvas is the public entry and dispatches on the view model's
 * runtime type. Surface and meter drawing both draw their outline and then place a value frame
 * showing the measured value. The pastille is linked to that frame by a thin bar aimed at an
 * anchor on the frame's edge. The frame's position comes from GetValueFrameDrawingParameters,
 * which both the anchor and the drawing step recompute on their own. All sizes are static
 * physical-pixel values shared by every call, and the paint factories at the end build antialiased
 * paints with an applied opacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using BatMobile.FormTemplates.Audit;
using BatMobile.SDK.Utils;
using BatMobile.Site.Plan.Mesure;
using Point = Xamarin.Forms.Point;

namespace BatMobile.Site.Audit.Viewer
{
	public static class AuditCanvasHelper
	{
		/// <summary>
		/// Gap added to the shape width for the selection outline, so the outline's radius exceeds
		/// the shape's by half this value.
		/// </summary>
		private static readonly float _scaledContourDistance = 6f.ToPhysicalPixel();
		private static readonly float _initialStrokeWidth = 2f.ToPhysicalPixel();

		/// <summary>
		/// Shared paint for the number written inside every pastille; DrawPastilleText measures and
		/// draws with it.
		/// </summary>
		private static SKPaint _whiteTextPaint = new SKPaint
		{
			Color = SKColors.White,
			TextSize = DensityHelper.DensityAsFloat > 1 ? 8f.ToPhysicalPixel() : 9f.ToPhysicalPixel(),
			IsAntialias = true
		};

		public static readonly double ScaledShapesWidth =
			DensityHelper.DensityAsFloat > 1 ? 24f.ToPhysicalPixel() : 28f.ToPhysicalPixel();

		/// <summary>
		/// Outer size used for selection outlines, e.g. for circles the outline diameter, and the
		/// reference box for ContourDrawingData.
		/// </summary>
		public static readonly double ScaledShapesContourWidth =
			ScaledShapesWidth + _scaledContourDistance;

		/// <summary>
		/// Vertical gap between the pastille's edge and the value frame.
		/// </summary>
		public static readonly float PastilleDistance = 4f.ToPhysicalPixel();

		/// <summary>
		/// Builds the pastille path centered on shapeLocation and returns it; it returns null when
		/// item or canvas is null, and an empty path for shapes outside the listed cases. With
		/// delayPastilleDraw the path is not drawn, so the caller can merge and draw it later.
		/// linkPoint adds a thin bar starting at the center whose height is the vertical distance
		/// to that point.
		/// </summary>
		private static SKPath DrawSimpleShapeOnCanvas(AuditCanvasElementViewModelBase item, SKPoint shapeLocation,
			SKCanvas canvas, bool delayPastilleDraw = false, SKPoint? linkPoint = null)
		{
			SKPath path = null;
			if (item != null && canvas != null)
			{
				path = new SKPath();
				switch (item.Shape)
				{
					case AuditShape.Circle:
					{
						path.AddCircle(shapeLocation.X, shapeLocation.Y, (float) ScaledShapesWidth / 2f);

						if (linkPoint.HasValue)
						{
							path.AddRect(SKRect.Create(shapeLocation.X, shapeLocation.Y, 1f,
								Math.Abs(linkPoint.Value.Y - shapeLocation.Y)));
						}

						if (!delayPastilleDraw)
						{
							canvas.DrawPath(path, item.PastillePaint);
						}

						if (item.IsSelected)
						{
							// The selection ring is a separate circle of the larger contour
							// diameter, drawn with the border paint rather than added to the
							// returned path.
							canvas.DrawCircle(shapeLocation, (float) ScaledShapesContourWidth / 2f,
								item.StrokeBorderPaint);
						}

						break;
					}
					case AuditShape.Square:
					case AuditShape.Diamond:
					case AuditShape.Hexagon:
					case AuditShape.Hexagon2:
					case AuditShape.Parallelogram:
					case AuditShape.Pentagon:
					{
						// DrawingData holds polygon vertices laid out in a ScaledShapesWidth box,
						// plus the rotation to apply.
						var (points, angle) = item.DrawingData;

						// The canvas is rotated around the shape center so the path and outline
						// are drawn rotated. The matching Restore further down must stay paired
						// with this Save.
						if (angle != 0)
						{
							canvas.Save();
							canvas.RotateDegrees((float) angle, shapeLocation.X, shapeLocation.Y);
						}

						// Subtracting half the box width centers the box on shapeLocation. For
						// example, with width 24, vertex (12, 0) lands 12 px above the center.
						var scaledPoints = points.Select(p => new SKPoint(
							shapeLocation.X + (float) p.X - (float) (ScaledShapesWidth / 2),
							shapeLocation.Y + (float) p.Y - (float) (ScaledShapesWidth / 2))).ToList();

						path.MoveTo(scaledPoints.First());
						foreach (var scaledPoint in scaledPoints.Skip(1))
						{
							path.LineTo(scaledPoint);
						}

						path.LineTo(scaledPoints.First());

						path.Close();

						if (linkPoint.HasValue)
						{
							// The bar is rotated by -angle so that, once the canvas rotation (or
							// the path transform below) applies +angle, it ends up vertical again.
							var linkRect = SKRect.Create(shapeLocation.X, shapeLocation.Y, 0.1f,
								Math.Abs(linkPoint.Value.Y - shapeLocation.Y));
							var angleMatrix =
								SKMatrix.MakeRotationDegrees((float) -angle, shapeLocation.X, shapeLocation.Y);
							linkRect = angleMatrix.MapRect(linkRect);
							path.AddRect(linkRect);
						}

						if (!delayPastilleDraw)
						{
							canvas.DrawPath(path, item.PastillePaint);
						}
						else
						{
							// When the draw is delayed, the caller later draws this path on an
							// unrotated canvas, so the rotation is baked into the path itself to
							// match what the rotated canvas would show.
							var matrix = SKMatrix.MakeRotationDegrees((float) angle, shapeLocation.X, shapeLocation.Y);
							path.Transform(matrix);
						}

						if (item.IsSelected)
						{
							// Contour vertices use the larger contour box; their angle is ignored
							// because the canvas is still rotated here.
							var (contourPoints, _) = item.ContourDrawingData;

							var scaledContourPoints = contourPoints.Select(p => new SKPoint(
								shapeLocation.X + (float) p.X - (float) (ScaledShapesContourWidth / 2),
								shapeLocation.Y + (float) p.Y - (float) (ScaledShapesContourWidth / 2))).ToList();

							var contourPath = new SKPath();
							contourPath.MoveTo(scaledContourPoints.First());
							foreach (var scaledPoint in scaledContourPoints.Skip(1))
							{
								contourPath.LineTo(scaledPoint);
							}

							contourPath.LineTo(scaledContourPoints.First());

							contourPath.Close();

							canvas.DrawPath(contourPath, item.StrokeBorderPaint);
						}

						if (angle != 0)
						{
							canvas.Restore();
						}

						break;
					}
				}
			}

			return path;
		}

		/// <summary>
		/// Centers the item's number text on shapeLocation; a null number draws an empty string.
		/// </summary>
		private static void DrawPastilleText(AuditCanvasElementViewModelBase item, SKPoint shapeLocation,
			SKCanvas canvas)
		{
			var text = item.NumberPresentation ?? "";

			var bounds = new SKRect();
			_whiteTextPaint.MeasureText(text, ref bounds);

			// Text bounds are relative to the baseline origin, so subtracting their midpoint
			// centers the glyph box. For example, MidY of -4 puts the baseline 4 px below the
			// center.
			var x = shapeLocation.X - bounds.MidX;
			var y = shapeLocation.Y - bounds.MidY;

			canvas.DrawText(text, x, y, _whiteTextPaint);
		}

		/// <summary>
		/// Draws a surface polygon: fill, contour, edit handles, the value frame with the area, and
		/// finally the pastille on top. An empty point list draws nothing.
		/// </summary>
		private static void DrawSurfaceShapeOnCanvas(AuditCanvasSurfaceElementViewModel item, List<SKPoint> points,
			SKCanvas canvas)
		{
			if (!points.Any())
			{
				return;
			}

			var contourPath = new SKPath();
			var surfacePath = new SKPath();

			contourPath.MoveTo(points.First());
			surfacePath.MoveTo(points.First());

			// The contour always follows every point, but the fill path is only built once the
			// surface is completed.
			for (var i = 1; i < points.Count; i++)
			{
				contourPath.LineTo(points[i]);
				if (item.IsCompleted)
				{
					surfacePath.LineTo(points[i]);
				}
			}

			if (item.IsCompleted)
			{
				// Only a completed surface is closed back to its first point; an unfinished one
				// stays an open polyline.
				contourPath.LineTo(points[0]);
				surfacePath.LineTo(points[0]);

				canvas.DrawPath(surfacePath, item.ShapeFillPaint);
			}

			var valueFrameText = string.Empty;
			(bool needAnchor, SKPoint? anchor) valueFrameLinkParams = (false, null);

			if (item.IsCompleted)
			{
				// For example, a Surface of 12.5 gives "12.50 " plus the squared unit symbol. A
				// non-positive scale shows the not-applicable wording instead.
				valueFrameText = item.PlanScale > 0 ? string.Concat(item.Surface.ToString("0.00"), " ",
					                 item.CurrentUnit.MeasureUnit.GetSquaredUnit().GetSymbol()) :
					BatMobile.Wording.Audit.notApplicable;

				// The anchor is computed before any drawing so the pastille's link bar can reach
				// the frame.
				valueFrameLinkParams =
					GetValueFrameAnchorParameters(item, valueFrameText,
						canvas);
			}

			// While editing and not measuring, the frame is drawn before the contour and handles
			// so they stay visible over it. In the other cases it is drawn after them further
			// down.
			if (item.IsCompleted && item.IsInEdition && !item.IsMeasuring)
			{
				DrawValueFrame(item, valueFrameText, canvas);
			}

			canvas.DrawPath(contourPath, item.StrokePaint);

			if (item.IsInEdition)
			{
				var scaledContourDistance = 4f.ToPhysicalPixel();
				for (var i = 0; i < points.Count; i++)
				{
					// On an unfinished surface the first vertex is drawn twice, stroke fill then
					// white fill, so it looks different from the others.
					if (i == 0 && !item.IsCompleted)
					{
						canvas.DrawCircle(points[i].X, points[i].Y, scaledContourDistance, item.StrokeFillPaint);
						canvas.DrawCircle(points[i].X, points[i].Y, scaledContourDistance, item.WhiteFillPaint);
					}
					else
					{
						canvas.DrawCircle(points[i].X, points[i].Y, scaledContourDistance, item.StrokeFillPaint);
					}
				}
			}

			if (item.IsCompleted && (!item.IsInEdition || item.IsMeasuring))
			{
				DrawValueFrame(item, valueFrameText, canvas);
			}

			//Pastille
			if (item.IsCompleted && !item.IsMeasuring)
			{
				// The pastille comes last so it sits above the frame; the link bar is only added
				// when an anchor was produced.
				DrawSimpleShapeOnCanvas(item, item.MatrixedPastillePoint, canvas, false,
					valueFrameLinkParams.needAnchor ? valueFrameLinkParams.anchor : null);
				DrawPastilleText(item, item.MatrixedPastillePoint, canvas);
			}
		}

		/// <summary>
		/// Draws a measured polyline with a short tick at each end, edit handles on inner vertices,
		/// then the pastille and the distance frame.
		/// </summary>
		private static void
			DrawMetreShapeOnCanvas(AuditCanvasMeterElementViewModel item, List<SKPoint> points, SKCanvas canvas)
		{
			var angle = 0d;

			// Each end tick extends triangleSide on either side of the endpoint, so its full
			// length is twice this value.
			var triangleSide = 7f.ToPhysicalPixel();
			var contourPath = new SKPath();
			for (var i = 0; i < points.Count; i++)
			{
				var p = points[i];

				var hasNext = i + 1 < points.Count;
				var hasPrevious = i > 0;
				var isFirst = i == 0;
				var isLast = i == points.Count - 1;

				if (isFirst)
				{
					contourPath.MoveTo(p.X, p.Y);
				}

				if (isFirst || isLast)
				{
					SKPoint? previousCenter = null;
					SKPoint? currentCenter = null;

					var top = new SKPoint(0, -triangleSide);
					var bottom = new SKPoint(0, triangleSide);

					// previousCenter shares the endpoint's Y and the neighbor's X, which forms a
					// right triangle. The angle found at the endpoint is the segment's slope
					// against the horizontal.
					if (isFirst && hasNext)
					{
						currentCenter = points[i + 1];
						previousCenter = new SKPoint(currentCenter.Value.X, p.Y);
					}
					else if (isLast && hasPrevious)
					{
						currentCenter = points[i - 1];
						previousCenter = new SKPoint(currentCenter.Value.X, p.Y);
					}

					if (previousCenter.HasValue)
					{
						var distanceCenterCenter = SKPoint.Distance(p, previousCenter.Value);
						// A zero horizontal leg means the neighbor lies straight above or below,
						// so the angle is set to a quarter turn.
						if (distanceCenterCenter == 0) // A case center at an other wouldn't be possible
						{
							angle = Math.PI / 2;
						}
						else
						{
							var distanceReferenceCenter = SKPoint.Distance(p, currentCenter.Value);
							var distanceReferenceDistance =
								SKPoint.Distance(currentCenter.Value, previousCenter.Value);
							if (distanceReferenceCenter == 0)
							{
								angle = 0;
							}
							else
							{
								// Law of cosines for the angle at p. For example, with p at (0,0)
								// and neighbor (3,4): the sides are 3, 5 and 4, so cos =
								// (9+25-16)/30 = 0.6, giving about 0.927 rad.
								angle = Math.Acos((distanceCenterCenter * distanceCenterCenter +
								                   distanceReferenceCenter * distanceReferenceCenter -
								                   distanceReferenceDistance * distanceReferenceDistance) /
								                  (2 * distanceCenterCenter * distanceReferenceCenter));
							}
						}

						// Acos only yields an unsigned angle, so the sign is flipped when the
						// neighbor lies up-left or down-right of p in screen coordinates.
						if (p.X < currentCenter.Value.X && p.Y > currentCenter.Value.Y ||
						    p.X > currentCenter.Value.X && p.Y < currentCenter.Value.Y)
						{
							angle = -angle;
						}
					}

					// The tick starts vertical and is rotated by the computed angle.
					GeometryHelper.RotatePoint(ref top, angle);
					GeometryHelper.RotatePoint(ref bottom, angle);

					contourPath.MoveTo(p.X + top.X, p.Y + top.Y);
					contourPath.LineTo(p.X + bottom.X, p.Y + bottom.Y);
				}
				else if (item.IsInEdition)
				{
					contourPath.AddCircle(p.X, p.Y, 4f.ToPhysicalPixel());
				}

				// The pen is moved back to the vertex after the tick or handle, so the next
				// segment starts at the point itself.
				contourPath.MoveTo(p);

				if (hasNext)
				{
					contourPath.LineTo(points[i + 1].X, points[i + 1].Y);
				}
			}

			var valueFrameText = item.PlanScale > 0 ? string.Concat(item.Distance.ToString("0.00"), " ", item.CurrentUnit.Symbole) : BatMobile.Wording.Audit.notApplicable;

			// With a single point there is no distance frame, no anchor and no pastille.
			var valueFrameLinkParams = points.Count > 1
				? GetValueFrameAnchorParameters(item, valueFrameText, canvas)
				: (false, null);

			if (points.Count > 1 && item.IsInEdition && !item.IsMeasuring)
			{
				DrawValueFrame(item, valueFrameText, canvas);
			}

			var needPastille = points.Count > 1 && !item.IsMeasuring;
			if (needPastille)
			{
				// The pastille path is returned undrawn and merged into the contour, so ticks,
				// segments and pastille are all drawn in one pass with StrokeFillPaint.
				var shapePath = DrawSimpleShapeOnCanvas(item, item.MatrixedPastillePoint, canvas, true,
					valueFrameLinkParams.needAnchor ? valueFrameLinkParams.anchor : null);

				contourPath.AddPath(shapePath);
			}

			canvas.DrawPath(contourPath, item.StrokeFillPaint);

			if (needPastille)
			{
				DrawPastilleText(item, item.MatrixedPastillePoint, canvas);
			}

			if (points.Count > 1 && (!item.IsInEdition || item.IsMeasuring))
			{
				DrawValueFrame(item, valueFrameText, canvas);
			}
		}

		/// <summary>
		/// Draws the border paint and then the background paint on the same rounded rectangle, then
		/// the value text at the computed baseline.
		/// </summary>
		private static void DrawValueFrame(AuditCanvasComplexElementViewModel item, string value, SKCanvas canvas)
		{
			var (frame, textX, textY, _) = GetValueFrameDrawingParameters(item, value, canvas);

			var rectRadius = 2f.ToPhysicalPixel();
			canvas.DrawRoundRect(frame, rectRadius, rectRadius, item.StrokeBorderPaint);
			canvas.DrawRoundRect(frame, rectRadius, rectRadius, item.TagBackgroundPaint);

			canvas.DrawText(value, textX, textY, item.TextPaint);
		}

		/// <summary>
		/// The anchor is the middle of the frame edge facing the pastille: the bottom when the
		/// frame is flipped above it, the top otherwise. No anchor is given while measuring.
		/// </summary>
		private static (bool needAnchor, SKPoint? anchor) GetValueFrameAnchorParameters(
			AuditCanvasComplexElementViewModel item,
			string value, SKCanvas canvas)
		{
			var (frame, _, _, shouldInvert) = GetValueFrameDrawingParameters(item, value, canvas);

			if (!item.IsMeasuring)
			{
				float anchorY = shouldInvert ? frame.Bottom : frame.Top;
				float anchorX = frame.MidX;

				return (true, new SKPoint(anchorX, anchorY));
			}

			return (false, null);
		}

		/// <summary>
		/// Places the frame below the pastille, half a shape width plus PastilleDistance away. It
		/// flips above when it would pass the canvas clip bottom. While measuring, the text
		/// baseline sits at the pastille's own Y.
		/// </summary>
		private static (SKRect frame, float textX, float textY, bool shouldInvert)
			GetValueFrameDrawingParameters(AuditCanvasComplexElementViewModel item, string value, SKCanvas canvas)
		{
			var rectPadding = 2f.ToPhysicalPixel();
			var rectMargin = 1f.ToPhysicalPixel();

			var textBounds = new SKRect();
			item.TextPaint.MeasureText(value, ref textBounds);

			var width = textBounds.Width + 2 * rectPadding;
			// Adding textBounds.Bottom makes room for glyph parts below the baseline.
			var height = textBounds.Height + 2 * rectMargin + textBounds.Bottom;

			var relTextY = textBounds.Height + (float) ScaledShapesWidth / 2 + PastilleDistance + rectMargin;
			var invert = item.MatrixedPastillePoint.Y + relTextY > canvas.LocalClipBounds.Bottom;
			if (invert)
			{
				relTextY = -((float) ScaledShapesWidth / 2) - rectMargin - PastilleDistance - textBounds.Bottom;
			}

			var absTextX = item.MatrixedPastillePoint.X - textBounds.MidX;
			var absTextY = item.IsMeasuring ? item.MatrixedPastillePoint.Y : item.MatrixedPastillePoint.Y + relTextY;

			var absRectX = absTextX - rectPadding;
			var absRectY = absTextY - textBounds.Height - rectMargin;

			var frame = SKRect.Create(absRectX, absRectY, width, height);

			return (frame, absTextX, absTextY, invert);
		}

		/// <summary>
		/// Alpha is 255 × opacity × the color's own alpha, truncated to a byte. For example,
		/// opacity 0.5 on an opaque color gives 127.
		/// </summary>
		public static SKPaint GetPaint(SKPaintStyle mode, Color color, float strokeWidth, double opacity = 1)
		{
			return new SKPaint
			{
				Style = mode,
				Color = color.ToSKColor().WithAlpha((byte) (255 * (opacity * color.A))),
				StrokeWidth = strokeWidth,
				IsAntialias = true
			};
		}

		/// <summary>
		/// Same as the overload above, using the shared default stroke width.
		/// </summary>
		public static SKPaint GetPaint(SKPaintStyle mode, Color color, double opacity = 1)
		{
			return GetPaint(mode, color, _initialStrokeWidth, opacity);
		}

		/// <summary>
		/// Unlike GetPaint, alpha here is 255 × opacity alone; the color's own alpha is replaced.
		/// </summary>
		public static SKPaint GetTextPaint(Color color, double opacity = 1)
		{
			return new SKPaint
			{
				Color = color.ToSKColor().WithAlpha((byte)(255 * opacity)),
				FakeBoldText = true,
				TextSize = DensityHelper.DensityAsFloat > 1
					? 9f.ToPhysicalPixel()
					: 10f.ToPhysicalPixel(),
				IsAntialias = true
			};
		}

		/// <summary>
		/// Does nothing when the item, the canvas or the points are missing or empty, and for item
		/// types not matched below. Simple items use only the first point.
		/// </summary>
		public static void DrawShapeOnCanvas(AuditCanvasElementViewModelBase item, List<SKPoint> points,
			SKCanvas canvas)
		{
			if (item != null && points != null && points.Any() && canvas != null)
			{
				if (item is AuditCanvasSimpleElementViewModel simpleItem)
				{
					DrawSimpleShapeOnCanvas(simpleItem, points.FirstOrDefault(), canvas);
					DrawPastilleText(simpleItem, points.FirstOrDefault(), canvas);
				}
				else if (item is AuditCanvasSurfaceElementViewModel surfaceItem)
				{
					DrawSurfaceShapeOnCanvas(surfaceItem, points, canvas);
				}
				else if (item is AuditCanvasMeterElementViewModel meterItem)
				{
					DrawMetreShapeOnCanvas(meterItem, points, canvas);
				}
			}
		}
	}
}
