using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using SkiaSharp;
using Xamarin.Forms;
using BatMobile.SDK.Utils;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Plan.Mesure;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.PCL.SDK.Observable;

namespace BatMobile.Site.Audit.Viewer
{
	public class AuditCanvasSurfaceElementViewModel : AuditCanvasComplexElementViewModel
	{
		protected double _pixelsSurface;
		protected bool _isCompleted;

        public double Surface { get; protected set; }

		public bool IsCompleted {
			get {
				return _isCompleted;
			}
			set {
				// The surface is only recomputed when the shape becomes completed. Going back to
				// incomplete leaves the last Surface value in place.
				if (value != _isCompleted) {
					_isCompleted = value;
					OnPropertyChanged (nameof(IsCompleted));
					OnPropertyChanged (nameof(CanValidate));
					if (_isCompleted) {
						ComputeSurface ();
					}
				}
			}
		}

		public override bool CanValidate => IsCompleted;

		public SKPaint ShapeFillPaint { get; protected set; }
        public SKPaint StrokePaint { get; protected set; }
        public SKPaint WhiteFillPaint { get; protected set; }
        public SKPaint DotPaint { get; protected set; }

		/// <summary>
		/// With isCompleted true the surface is computed without relocating the label, because the
		/// label position comes from the stored item position instead.
		/// </summary>
		public AuditCanvasSurfaceElementViewModel(AuditSurfaceElementItemViewModel itemVM, PlanTransformationMatrix matrix, SKMatrix alignementMatrix, MeasureUnitViewModel unit, double planScale, Size planSize, bool hasPosition = true, bool isCompleted = false) : base(itemVM, matrix, alignementMatrix, unit, planScale, planSize, hasPosition)
		{
			_isCompleted = isCompleted;
			if (isCompleted) {
				ComputeSurface (computePastilleLocation: false);
				PastillePoint = new Point(itemVM.PositionX, itemVM.PositionY).TransformedPosition(alignementMatrix).Item1;
				ComputeMatrixedPastillePoint ();
			}
		}

		void ComputePastillePoint()
		{
			if (IsCompleted && (ItemVM.Model as SurfaceAuditElement)?.Points.Count > 2) {
				PastillePoint = Points.ToAbsolut(_planSize).GetPolyLabelPoint(0.1).ToRelative(_planSize);
				// The matrixed label point is only derived once the matrix exists and has a
				// positive width and height.
				if (_matrix != null && _matrix.Height > 0 && _matrix.Width > 0) {
					ComputeMatrixedPastillePoint ();
				}
			}
		}

		private bool CheckPolygonValidity(List<Point> points, bool isPolyline)
		{
			// A shape with two points or fewer is always accepted.
			if (points.Count <= 2)
				return true;

			bool isPolygonValid = points.IsPolygonValid(isPolyline);

			return isPolygonValid;
		}

		protected override void SetMatrixedPoints()
        {
            base.SetMatrixedPoints();

			// The label point follows the matrix, so it is recomputed along with the shape points.
			ComputeMatrixedPastillePoint();
        }

		protected override void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			base.Points_CollectionChanged(sender, e);

			// Every change to the points recomputes the surface and the label position.
			ComputeSurface();
		}

		public void ComputeSurface(bool computePastilleLocation = true)
        {
            // Nothing is computed until the shape is completed and has at least three points. If
            // measuring is deactivated, Surface keeps its previous value.
            if (IsCompleted && (ItemVM.Model as SurfaceAuditElement)?.Points.Count > 2)
            {
                if (_isMeasureComputationActivated)
                {
                    if (PlanScale > 0)
                    {
                        Surface = CurrentUnit.GetValue(Points.ToAbsolut(_planSize).MeasuringSurface(PlanScale));
                    }
                    else
                    {
                        // A zero or negative plan scale gives no real-world area, so the surface
                        // is reported as 0.
                        Surface = 0;
                    }
                }
                if (computePastilleLocation)
                {
                    ComputePastillePoint();
                }
            }
        }

		public override void ComputePaints()
		{
			base.ComputePaints();
			StrokeFillPaint = AuditCanvasHelper.GetPaint (SKPaintStyle.StrokeAndFill, StatusColor, 1);
			TagBackgroundPaint = AuditCanvasHelper.GetPaint (SKPaintStyle.Fill, Color.White, 1, 0.8);
            TextPaint = AuditCanvasHelper.GetTextPaint(StatusColor);
            ShapeFillPaint = AuditCanvasHelper.GetPaint(SKPaintStyle.Fill, StatusColor, 0.1);
			// On screens with a density above 1 the outline is drawn at 1.5 instead of 1.
			StrokePaint = AuditCanvasHelper.GetPaint(SKPaintStyle.Stroke, StatusColor, DensityHelper.DensityAsFloat > 1.0f ? 1.5f : 1f);

			WhiteFillPaint = AuditCanvasHelper.GetPaint(SKPaintStyle.Fill, Color.White);
		}

		#region State

		public override AuditCanvasElementViewModelBase Clone()
		{
			// The clone is built with isCompleted false so the constructor skips the computation.
			// IsCompleted is assigned last in the initializer, after Points, so the setter
			// computes the surface from the copied points.
			var clone = new AuditCanvasSurfaceElementViewModel(
				ItemVM as AuditSurfaceElementItemViewModel,
				_matrix,
				_alignementMatrix,
				CurrentUnit,
				PlanScale,
				_planSize,
				false,
				false)
			{
				Points = new ObservableCollectionExtended<Point>(ClonePoints()),
				PastillePoint = new Point(PastillePoint.X, PastillePoint.Y),
				MatrixedPastillePoint = new SKPoint(MatrixedPastillePoint.X, MatrixedPastillePoint.Y),
				IsHiddenForAnotherEdition = IsHiddenForAnotherEdition,
				IsCompleted = IsCompleted
			};

			return clone;
		}

		public override void SetState(AuditCanvasElementViewModelBase element)
		{
			// Clearing and re-adding raises collection changes, which recompute the surface before
			// IsCompleted is copied.
			Points.Clear ();
			Points.AddRange (element.Points);
			PastillePoint = element.PastillePoint;

			if (element is AuditCanvasSurfaceElementViewModel surface) {
				IsCompleted = surface.IsCompleted;
			}
		}
		#endregion

		public override bool AddPoint(double x, double y)
		{
			// A completed shape takes no new points.
			if (IsCompleted)
				return false;

			Point newPoint = new Point(x, y);

			// The candidate is validated on a copy, so Points only changes, and only raises a
			// change, when the result is valid.
			List<Point> updatedPoints = new List<Point>(Points){
				newPoint
			};

			// IsCompleted is false at this point, so the points are always checked as an open
			// polyline.
			if (CheckPolygonValidity(updatedPoints, !IsCompleted)) {
				Points.Add(newPoint);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Moves the single point.
		/// </summary>
		/// <returns><c>true</c>, if the new point was acceptable, <c>false</c> otherwise.</returns>
		/// <param name="pointIndex">Point index.</param>
		/// <param name="newLocation">the location where the point should go.</param>
		public override bool MoveSinglePoint(int pointIndex, Point newLocation)
		{
			
			Point boundedPoint = GeometryHelper.GetBoundedPoint(newLocation);

			// An unchanged location returns false without touching Points, so no collection change
			// is raised.
			if (boundedPoint.Distance(Points[pointIndex]) == 0)
			{//apparently we're trying to set the same point...no need to move it.
				return false;
			}

			//trick :
			//Rather than testing the index we replace the location at the desired index and check polygon integrity 
			var updatedPoints = Points.Select(p => new Point(p.X, p.Y)).ToList();
			updatedPoints[pointIndex] = boundedPoint;

			if (CheckPolygonValidity(updatedPoints, !IsCompleted))
			{//Polygon with the new location is fine.

				//so we apply the new value
				Points[pointIndex] = boundedPoint;
				return true;
			}

			return false;
		}
        
        /// <summary>
        /// Move a given pointerIndex on a rect to a Point at a given location and resize the rect accordingly
        /// </summary>
        /// <returns><c>true</c> if the rect has changed, <c>false</c> otherwise.</returns>
        /// <param name="pointIndex">Point index.</param>
        /// <param name="newLocation">the location where the point should go.</param>
        public bool MoveRectCornerPoint(int pointIndex, Point newLocation)
        {
            // If the rect is not valid return
            if (pointIndex < 0 || !GeometryHelper.IsRect(Points))
            {
                return false;
            }
            
            newLocation = GeometryHelper.GetBoundedPoint(newLocation);
            //trick :
            //Rather than testing the index we replace the location at the desired index and check polygon integrity 
            List<Point> updatedPoints = Points.Select(p => new Point(p.X, p.Y)).ToList();
            updatedPoints[pointIndex] = newLocation;
            
            // Adding 4 before the second modulo keeps the index non-negative, so index 0 gives
            // previous 3, next 1 and opposite 2, and index 3 gives previous 2, next 0 and opposite
            // 1.
            int previousPoint = ((pointIndex - 1) % 4 + 4) % 4;
            int nextPoint = (pointIndex + 1) % 4 ;
            int oppositePoint = (pointIndex + 2) % 4;

            // As the rect is defined clockwise, the x of the opposite point give the x of the previous and y next. 
            updatedPoints[previousPoint] = new Point(newLocation.X,updatedPoints[oppositePoint].Y);
            updatedPoints[nextPoint] = new Point(updatedPoints[oppositePoint].X,newLocation.Y);
            
            // Only the moved corner and its two neighbours can differ, because the opposite corner
            // is never reassigned.
            bool hasChanged = updatedPoints[pointIndex].Distance(Points[pointIndex]) > 0 ||
                              updatedPoints[previousPoint].Distance(Points[previousPoint]) > 0 ||
                              updatedPoints[nextPoint].Distance(Points[nextPoint]) > 0;
            // If the new rect is not a rect or is the same, no need to move
            if (hasChanged && GeometryHelper.IsRect(updatedPoints))
            {//Polygon with the new location is fine.
                //so we apply the new value
                Points.Clear();
                Points.AddRange(updatedPoints);
            }
            
            return hasChanged;
        }
    }
}
