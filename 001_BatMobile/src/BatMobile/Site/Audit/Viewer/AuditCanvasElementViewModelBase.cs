/*
 * Base view model for an audit element drawn on a plan canvas. It wraps an item view model,
 * forwards the selection, edition and out-of-plan flags to it, and keeps an observable list of
 * plan points. A PlanTransformationMatrix maps those points to physical-pixel positions cached in
 * _matrixedPoints, which are recomputed when the points change or SetMatrix installs a new matrix.
 * LoadVMAsync or Refresh must run before drawing, since they build the drawing data and paints
 * that DrawElement uses. Touch hit-testing reads the cached pixel points, while moves edit the
 * plan points.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.FormTemplates.Audit;
using BatMobile.SDK.Utils;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.Elements.ViewModel;
using DLToolkit.Forms.Controls;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Viewer
{
    public abstract class AuditCanvasElementViewModelBase : ObservableObject
    {
        #region Properties

        public AuditElementPlanItemViewModel ItemVM { get; protected set; }

        public (List<Point> Points, double SizeFactor) DrawingData { get; protected set; }

        public (List<Point> Points, double SizeFactor) ContourDrawingData { get; protected set; }

        public ObservableCollectionExtended<Point> Points { get; protected set; }

        public AuditElementBase Model => ItemVM.Model;

        public Color StatusColor => ItemVM.StatusColor;

        public AuditShape Shape => ItemVM.Shape;

        public string NumberPresentation => ItemVM.NumberPresentation;

        public abstract bool CanValidate { get; }

        /// <summary>
        /// The base pastille is the first point, or the default point when there are none; the
        /// setter discards values, so only overriding subclasses can move the pastille separately.
        /// </summary>
        public virtual Point PastillePoint
        {
            get => Points.FirstOrDefault();
            set
            {
            }
        }

        public virtual SKPoint MatrixedPastillePoint { get; set; }

        public bool IsSelected
        {
            get => ItemVM.IsSelected;
            set
            {
                ItemVM.IsSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsInEdition
        {
            get => ItemVM.IsInEdition;
            set
            {
                ItemVM.IsInEdition = value;
                OnPropertyChanged(nameof(IsInEdition));
                // Leaving edition also ends measuring, with no notification, since IsMeasuring
                // raises none.
                if(!value)
                    IsMeasuring = false;
            }
        }

        public bool IsMeasuring { get; set; }

        public bool IsHiddenForAnotherEdition
        {
            get => _isHiddenForAnotherEdition;
            set
            {
                _isHiddenForAnotherEdition = value;
                OnPropertyChanged(nameof(IsHiddenForAnotherEdition));
            }
        }

        public bool IsOutOfPlan
        {
            get => ItemVM.IsOutOfPlan;
            set
            {
                ItemVM.IsOutOfPlan = value;
                OnPropertyChanged(nameof(IsOutOfPlan));
            }
        }

        public SKPaint FillPaint { get; protected set; }

        public SKPaint PastillePaint { get; protected set; }

        public SKPaint StrokeBorderPaint { get; protected set; }

        #endregion

        #region Protected/Private members

        protected bool _isHiddenForAnotherEdition = false;

        /// <summary>
        /// Cleared only while MoveShape replaces the points, and set back to true afterwards.
        /// </summary>
        protected bool _isMeasureComputationActivated = true;

        protected PlanTransformationMatrix _matrix;

        protected List<SKPoint> _matrixedPoints;

        protected SKMatrix _alignementMatrix;

        #endregion

        #region Constructors

        /// <summary>
        /// InitPoints runs before the CollectionChanged handler is attached, and before any derived
        /// constructor body, so it sees only the fields assigned here.
        /// </summary>
        public AuditCanvasElementViewModelBase(
            AuditElementPlanItemViewModel itemVM,
            PlanTransformationMatrix matrix,
            SKMatrix alignementMatrix,
            bool hasPosition)
        {
            ItemVM = itemVM;

            _matrix = matrix;

            _alignementMatrix = alignementMatrix;

            _matrixedPoints = new List<SKPoint>();
            Points = new ObservableCollectionExtended<Point>();
            if (hasPosition)
                InitPoints();
            Points.CollectionChanged += Points_CollectionChanged;
        }

        /// <summary>
        /// Builds shape and contour data at two widths, then recomputes paints so they match the
        /// current StatusColor.
        /// </summary>
        private void LoadDrawingData()
        {
            DrawingData = Shape.GetShapeDrawingData(AuditCanvasHelper.ScaledShapesWidth, 0);
            ContourDrawingData = Shape.GetShapeDrawingData(AuditCanvasHelper.ScaledShapesContourWidth, 0);
            ComputePaints();
        }

        #endregion

        #region Abstract/Virtual/Override members

        protected abstract void InitPoints();

        public abstract bool AddPoint(double x, double y);

        protected virtual void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetMatrixedPoints();
            // Lets bindings re-read CanValidate whenever the points change.
            OnPropertyChanged(nameof(CanValidate));
        }

        #endregion

        #region Public/Protected members

        /// <summary>
        /// Scales by the matrix size, then translates, then converts to physical pixels; for
        /// example, with XTranslation 10, Width 200 and p.X 0.5, x is 110 before conversion.
        /// </summary>
        protected SKPoint GetMatrixedPoint(Point p)
        {
            return new SKPoint((_matrix.XTranslation + (float)p.X * (float)_matrix.Width).ToPhysicalPixel(),
                               (_matrix.YTranslation + (float)p.Y * (float)_matrix.Height).ToPhysicalPixel());
        }

        protected virtual void SetMatrixedPoints()
        {
            // With no matrix, the cached pixel points are left as they were.
            if (_matrix != null)
            {
                _matrixedPoints.Clear();
                _matrixedPoints.AddRange(Points.Select(p => GetMatrixedPoint(p)));
                // An empty pastille leaves MatrixedPastillePoint at its previous value.
                if (!PastillePoint.IsEmpty)
                    MatrixedPastillePoint = GetMatrixedPoint(PastillePoint);
            }
        }

        public void Refresh()
        {
            OnPropertyChanged(nameof(StatusColor));
            OnPropertyChanged(nameof(Shape));
            OnPropertyChanged(nameof(NumberPresentation));
            LoadDrawingData();
        }

        public virtual void ComputePaints()
        {
            FillPaint = AuditCanvasHelper.GetPaint(SKPaintStyle.Fill, StatusColor);
            // A clone, so the pastille paint can be altered without affecting FillPaint.
            PastillePaint = FillPaint.Clone();
            StrokeBorderPaint = AuditCanvasHelper.GetPaint(SKPaintStyle.Stroke, StatusColor, 2, 1);
        }

        public void DrawElement(SKCanvas canvas)
        {
            AuditCanvasHelper.DrawShapeOnCanvas(this, _matrixedPoints, canvas);
        }

        public virtual void SetState(AuditCanvasElementViewModelBase element)
        {
            Points.Clear();
            Points.AddRange(element.Points);
        }

        #endregion

        #region Public members

        public IEnumerable<Point> ClonePoints()
        {
            return Points.Select(p => new Point(p.X, p.Y)).ToList();
        }

        public abstract AuditCanvasElementViewModelBase Clone();

        public void SetMatrix(PlanTransformationMatrix matrix)
        {
            _matrix = matrix;
            SetMatrixedPoints();
        }

        /// <summary>
        /// Returns -1 for a pastille hit, a vertex index for a vertex hit while in edition, and
        /// null otherwise; the margin is converted to physical pixels like the cached points.
        /// </summary>
        public int? GetTouchedPoint(SKPoint point, float margin = 15f)
        {
            float tolerance = margin.ToPhysicalPixel();

            // The pastille is tested first, so it wins over an overlapping vertex; it is ignored
            // while hidden for another edition or while empty.
            if (!IsHiddenForAnotherEdition && !MatrixedPastillePoint.IsEmpty && SKPoint.Distance(MatrixedPastillePoint, point) < tolerance)
                return -1;

            if (IsInEdition)
            {
                // Returns the first vertex within tolerance, not the nearest one.
                for (int i = 0; i < _matrixedPoints.Count; i++)
                {
                    if (SKPoint.Distance(_matrixedPoints[i], point) < tolerance)
                        return i;
                }
            }

            return null;
        }

        public virtual bool MoveSinglePoint(int pointIndex, Point newLocation)
        {
            if (pointIndex >= 0 && pointIndex < Points.Count)
            {
                // The replacement happens only when the bounded location differs from the current
                // one, and it fires CollectionChanged, so the cached pixels update; returns false
                // when nothing changed or the index is out of range.
                var locationBounded = newLocation.GetBoundedPoint();
                if (locationBounded.Distance(Points[pointIndex]) != 0)
                {
                    Points[pointIndex] = locationBounded;
                    return true;
                }
            }

            return false;
        }

        public virtual bool MoveShape(Point newLocation)
        {
            _isMeasureComputationActivated = false;
            // The offset from the pastille to the target is applied to every point; for example, a
            // pastille at (2,3) moved to (5,3) shifts all points by (3,0) before bounding.
            double newX = newLocation.X - PastillePoint.X,
                   newY = newLocation.Y - PastillePoint.Y;

            var boundedPts = Points.GetBoundedPoints(newX, newY);
            Points.Clear();
            Points.AddRange(boundedPts);
            _isMeasureComputationActivated = true;
            // Always reports success, whatever the bounding did.
            return true;
        }

        #endregion

        /// <summary>
        /// Contains no await, so it completes synchronously.
        /// </summary>
        public async Task LoadVMAsync()
        {
            LoadDrawingData();
        }
    }
}
