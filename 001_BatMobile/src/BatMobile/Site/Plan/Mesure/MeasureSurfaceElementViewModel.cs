/*
 * Models a polygon surface measurement drawn on a plan. Points are added one at a time until
 * IsCompleted is set, which triggers ComputeMeasure: the relative points are converted to absolute
 * plan coordinates, the area is computed through the plan scale and current unit, and a label
 * point is placed inside the polygon. Every point edit first builds a candidate list and commits
 * it to Points only if the geometry check passes, so a rejected edit leaves the shape untouched.
 * Rectangles have a separate corner drag that moves the adjacent corners along with the dragged
 * one.
 */
using SolbeRia.PCL.SDK.Observable;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.Mesure
{
    public class MeasureSurfaceElementViewModel : MeasureElementViewModelBase
    {
		#region properties
		public double Surface { get; protected set; }

	    protected double _pixelsSurface;

	    protected bool _isCompleted;
	    public bool IsCompleted
	    {
		    get => _isCompleted;
		    set
		    {
			    // The equality guard avoids raising a change notification and recomputing the
			    // measure when the value does not change.
			    if (value == _isCompleted) return;
				    
			    _isCompleted = value;
			    OnPropertyChanged("IsCompleted");
			    // Completing the shape is what triggers the area computation; setting the flag
			    // back to false leaves Surface at its last value.
			    if (_isCompleted)
			    {
				    ComputeMeasure();
			    }
		    }
	    }

	    public SKPaint ShapeFillPaint { get; protected set; }

		public SKPaint StrokePaint { get; protected set; }

		public SKPaint WhiteFillPaint { get; protected set; }


		public SKPaint DotPaint { get; protected set; }

	    #endregion

	    #region constructors
	    public MeasureSurfaceElementViewModel(PlanTransformationMatrix matrix, SKMatrix alignementMatrix, MeasureUnitViewModel unit, double planScale, Size planSize) : base(matrix, alignementMatrix, unit, planScale, planSize)
	    {
		}
	    #endregion

	    #region private methods
	    private void ComputePastillePoint()
	    {
		    // A label point is only placed for a completed polygon of at least three points; it is
		    // computed in absolute coordinates and converted back to relative ones.
		    if (IsCompleted && Points.Count > 2)
		    {
			    PastillePoint = PointTools.ToRelative(PointTools.GetPolyLabelPoint(
				    PointTools.ToAbsolut(Points, _planSize), 0.1),_planSize);

			    // The matrixed label point is only refreshed when the transformation matrix has a
			    // positive width and height; otherwise it keeps its previous value.
			    if (_matrix != null && _matrix.Height > 0 && _matrix.Width > 0)
			    {
				    ComputeMatrixedPastillePoint();
			    }
		    }
	    }

	    private bool CheckPolygonValidity(List<Point> points, bool isPolyline)
	    {
		    // Two or fewer points cannot form a polygon, so they are accepted without the geometry
		    // check.
		    if (points.Count <= 2)
			    return true;
		    
			return GeometryHelper.IsPolygonValid(points, isPolyline);
		}

	    #endregion
		
		#region public methods
	    public override void ComputeMeasure(bool computePastilleLocation = true)
	    {
		    // Nothing is computed before completion or with fewer than three points, so Surface
		    // keeps its previous value.
		    if (!IsCompleted || Points.Count <= 2) return;

		    // When computation is deactivated, Surface stays unchanged but the label point can
		    // still be repositioned below.
		    if (_isMeasureComputationActivated)
		    {
			    // With a non-positive scale, pixel distances cannot be converted, so the area is
			    // reported as 0.
			    if (PlanScale > 0)
			    {
				    var absolut = PointTools.ToAbsolut(Points, _planSize);
					Surface = CurrentUnit.GetValue(PointTools.MeasuringSurface(absolut, PlanScale));
			    }
			    else
			    {
				    Surface = 0;
			    }
		    }

			if (computePastilleLocation)
		    {
			    ComputePastillePoint();
		    }
	    }

	    public override void ComputePaints()
	    {
		    base.ComputePaints();

		    StrokeFillPaint = MeasureCanvasHelper.GetPaint(SKPaintStyle.StrokeAndFill, StatusColor);
		    TagBackgroundPaint = MeasureCanvasHelper.GetPaint(SKPaintStyle.Fill, Color.White, 1, 0.8);
		    TextPaint = MeasureCanvasHelper.GetTextPaint(StatusColor);
		    ShapeFillPaint = MeasureCanvasHelper.GetPaint(SKPaintStyle.Fill, StatusColor, 0.1);
		    // The stroke is 1.5 wide on screens with a density above 1, and 1 otherwise.
		    StrokePaint = MeasureCanvasHelper.GetPaint(SKPaintStyle.Stroke, StatusColor, (DensityHelper.DensityAsFloat > 1) ? 1.5f : 1f);
		    WhiteFillPaint = MeasureCanvasHelper.GetPaint(SKPaintStyle.Fill, Color.White);
	    }

	    public override MeasureElementViewModelBase Clone()
	    {
		    // Points are copied into a new collection so that edits on the clone do not touch this
		    // element; IsCompleted is assigned last, so its setter computes the measure on the
		    // copied points.
		    var target = new MeasureSurfaceElementViewModel(_matrix, _alignementMatrix, CurrentUnit, PlanScale, _planSize)
		    {
			    Points = new ObservableCollectionExtended<Point>(ClonePoints()),
			    PastillePoint = new Point(PastillePoint.X, PastillePoint.Y),
				MatrixedPastillePoint = new SKPoint(MatrixedPastillePoint.X, MatrixedPastillePoint.Y),
			    IsCompleted = IsCompleted
		    };

		    return target;
	    }

	    public override void SetState(MeasureElementViewModelBase element)
	    {
		    // The existing collection is refilled rather than replaced, so the same instance is
		    // kept.
		    Points.Clear();
		    Points.AddRange(element.Points);
		    PastillePoint = element.PastillePoint;

		    // Completion is only copied from another surface element; for other element types the
		    // current flag stays.
		    if (element is MeasureSurfaceElementViewModel surface)
		    {
			    IsCompleted = surface.IsCompleted;
		    }
	    }

	    public override bool AddPoint(double x, double y)
	    {
		    // A completed polygon is closed and accepts no further points.
		    if (IsCompleted) return false;

		    var nextPoints = new List<Point>(Points) { new Point(x, y) };
		    // The check runs on a candidate list, so a point that would make the shape invalid is
		    // never added; isPolyline is true because the shape is still open here.
		    if (!CheckPolygonValidity(nextPoints, !IsCompleted))
			    return false;

		    Points.Add(new Point(x, y));
		    return true;
	    }

	    public override bool MoveSinglePoint(int pointIndex, Point newLocation)
	    {
		    // The new location is bounded first; a move that lands on the same spot returns false
		    // and changes nothing.
		    var target = newLocation.GetBoundedPoint();

		    if (target.Distance(Points[pointIndex]) == 0)
			    return false;

		    var nextPoints = Points.Select(p => new Point(p.X, p.Y)).ToList();
		    nextPoints[pointIndex] = target;
		    if (!CheckPolygonValidity(nextPoints, !IsCompleted))
			    return false;

		    Points[pointIndex] = target;
		    return true;
	    }

		#region rect tools

		public bool MoveRectCornerPoint(int pointIndex, Point newLocation)
		{
			// Only applies when the current points form a rectangle; a negative index is rejected.
			if (pointIndex < 0 || !Points.IsRect())
			{
				return false;
			}

			newLocation = newLocation.GetBoundedPoint();
			var newPoints = Points.Select(p => new Point(p.X, p.Y)).ToList();
			newPoints[pointIndex] = newLocation;

			//on move les voisins du coins en profitant que les points sont ordonnés
			var prevIndex = (((pointIndex - 1) % 4) + 4) % 4;
			// Indices wrap modulo 4 around the ordered corners: for pointIndex 0, prev is 3
			// (adding 4 keeps the remainder non-negative), next is 1 and the opposite corner is 2.
			var nextIndex = (pointIndex + 1) % 4;
			var fartherNeighborIndex = (pointIndex + 2) % 4;

			// The opposite corner stays fixed. For example, moving corner 0 to (2,5) with corner 2
			// at (8,1) puts corner 3 at (2,1) and corner 1 at (8,5).
			newPoints[prevIndex] = new Point(newLocation.X, newPoints[fartherNeighborIndex].Y);
			newPoints[nextIndex] = new Point(newPoints[fartherNeighborIndex].X, newLocation.Y);

			var hasChanged = (newPoints[pointIndex].Distance(Points[pointIndex]) > 0
			                 || newPoints[prevIndex].Distance(Points[prevIndex]) > 0
			                 || newPoints[nextIndex].Distance(Points[nextIndex]) > 0);

			// The points are committed only if the result is still a rectangle; the returned value
			// is hasChanged in both cases.
			if (hasChanged && newPoints.IsRect())
			{
				Points.Clear();
				Points.AddRange(newPoints);
			}
				
			return hasChanged;
		}

		#endregion

		#endregion
	}
}
