/*
 * Holds what every measure element shares: its plan points, the position of its value label (the
 * pastille) and the paints used to draw it. Every change to the point collection converts the
 * points to screen coordinates through the plan transformation matrix, then asks the subclass to
 * recompute the measure. Drawing passes the converted points to MeasureCanvasHelper, which reads
 * the paints and MatrixedPastillePoint set here. Subclasses supply cloning, point adding and the
 * measure calculation.
 */
using BatMobile.SDK.Utils;
using SkiaSharp;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Plan.Mesure
{
    public abstract class MeasureElementViewModelBase : SolbeRia.XForms.SDK.Utils.ObservableObject
    {
        # region Fields

        /// <summary>
        /// MoveShape sets this to false while the points are replaced, so code reading it during
        /// those change events can tell a move is in progress.
        /// </summary>
        protected bool _isMeasureComputationActivated = true;

        protected PlanTransformationMatrix _matrix;
        /// <summary>
        /// Screen-space copy of Points, rebuilt in full on each change; this is the list that is
        /// drawn and hit-tested.
        /// </summary>
        protected List<SKPoint> _matrixedPoints;

        protected MeasureUnitViewModel _currentUnit;
        protected Double _planScale;

        protected Size _planSize;

        protected Point _pastillePoint;

        protected SKMatrix _alignementMatrix;

        # endregion

        # region Properties

        public ObservableCollectionExtended<Point> Points { get; protected set; }

        public virtual SKPoint MatrixedPastillePoint { get; set; }

        public SKPaint FillPaint { get; protected set; }
        public SKPaint PastillePaint { get; protected set; }
        public SKPaint StrokeBorderPaint { get; protected set; }

        public MeasureUnitViewModel CurrentUnit
        {
            get => _currentUnit;
            set
            {
                _currentUnit = value;
                OnPropertyChanged();
            }
        }

        public Double PlanScale
        {
            get => _planScale;
            set
            {
                _planScale = value;
                OnPropertyChanged();
            }
        }

        public Point PastillePoint
        {
            get => _pastillePoint;
            set
            {
                _pastillePoint = value;
                OnPropertyChanged();
            }
        }

        public SKPaint StrokeFillPaint { get; protected set; }
        public SKPaint TagBackgroundPaint { get; protected set; }
        public SKPaint TextPaint { get; protected set; }

        public Color StatusColor => Color.FromHex("#1E90FF");

        # endregion

        # region Constructce

        /// <summary>
        /// The matrix may be null, in which case screen points stay empty until SetMatrix supplies
        /// one. The change handler is attached before any point exists, so no change is missed.
        /// </summary>
        public MeasureElementViewModelBase(PlanTransformationMatrix matrix, SKMatrix alignementMatrix, MeasureUnitViewModel unit, Double planScale, Size planSize)
        {
            _matrix = matrix;
            _alignementMatrix = alignementMatrix;
            _planSize = planSize;

            PlanScale = planScale;
            CurrentUnit = unit;

            _matrixedPoints = new List<SKPoint>();
            Points = new ObservableCollectionExtended<Point>();

            Points.CollectionChanged += Points_CollectionChanged;
            ComputePaints();
        }

        # endregion

        # region Methods

        public abstract MeasureElementViewModelBase Clone();

        /// <summary>
        /// Screen points are refreshed before the measure on every change, so ComputeMeasure can
        /// rely on them.
        /// </summary>
        protected virtual void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetMatrixedPoints();
            ComputeMeasure();
        }

        /// <summary>
        /// Scales by the matrix size, adds its translation, then converts to physical pixels.
        /// Example: XTranslation 10, Width 500 and p.X 0.5 give 10 + 250 = 260 before conversion.
        /// </summary>
        protected SKPoint GetMatrixedPoint(Point p)
        {
            return new SKPoint((_matrix.XTranslation + (float)p.X * (float)_matrix.Width).ToPhysicalPixel(), (_matrix.YTranslation + (float)p.Y * (float)_matrix.Height).ToPhysicalPixel());
        }

        public virtual void SetMatrixedPoints()
        {
            if (_matrix != null)
            {
                _matrixedPoints.Clear();
                _matrixedPoints.AddRange(Points.Select(p => GetMatrixedPoint(p)));

                if (PastillePoint != null && !PastillePoint.IsEmpty)
                    MatrixedPastillePoint = GetMatrixedPoint(PastillePoint);
            }

            // Runs only once a matrix is set, since GetMatrixedPoint needs one.
            if (_matrix != null)
                ComputeMatrixedPastillePoint();

        }

        public virtual void ComputePaints()
        {
            FillPaint = MeasureCanvasHelper.GetPaint(SKPaintStyle.Fill, StatusColor);
            PastillePaint = FillPaint.Clone();
            // The int 2 binds to the float strokeWidth overload, because float is the better
            // conversion than double. This gives a 2-pixel stroke with no physical-pixel
            // conversion, not an opacity of 2.
            StrokeBorderPaint = MeasureCanvasHelper.GetPaint(SKPaintStyle.Stroke, StatusColor, 2);
            StrokeFillPaint = MeasureCanvasHelper.GetPaint(SKPaintStyle.StrokeAndFill, StatusColor);
            // Stroke width 1 and opacity .8 give a partly transparent white behind the label text.
            TagBackgroundPaint = MeasureCanvasHelper.GetPaint(SKPaintStyle.Fill, Color.White, 1, .8);
            TextPaint = MeasureCanvasHelper.GetTextPaint(StatusColor);
        }

        public void DrawElement(SKCanvas canvas)
        {
            MeasureCanvasHelper.DrawShapeOnCanvas(this, _matrixedPoints, canvas);
        }

        /// <summary>
        /// Copies points and pastille from another element; refilling Points triggers the usual
        /// screen-point and measure refresh.
        /// </summary>
        public virtual void SetState(MeasureElementViewModelBase element)
        {
            Points.Clear();
            Points.AddRange(element.Points);
            PastillePoint = element.PastillePoint;
        }

        /// <summary>
        /// Returns a materialised list, so later edits to Points do not show in it.
        /// </summary>
        public IEnumerable<Point> ClonePoints()
        {
            return Points.Select(p => new Point(p.X, p.Y)).ToList();
        }

        /// <summary>
        /// Must be called when the plan transform changes, otherwise drawn and touched positions
        /// stay at the old transform.
        /// </summary>
        public void SetMatrix(PlanTransformationMatrix matrix)
        {
            _matrix = matrix;
            SetMatrixedPoints();
        }

        /// <summary>
        /// Hit test in screen space. It returns -1 when the pastille is touched, which is checked
        /// first and so wins over a vertex under it; otherwise the index of the first vertex within
        /// the margin, or null. The margin, 15 by default, is converted to physical pixels, and a
        /// pastille at (0,0) counts as empty and is skipped.
        /// </summary>
        public int? GetTouchedPoint(SKPoint point, float margin = 15)
        {
            var realMargin = margin.ToPhysicalPixel();
            if (!MatrixedPastillePoint.IsEmpty && SKPoint.Distance(MatrixedPastillePoint, point) < realMargin)
                return -1;

            for (int i = 0; i < _matrixedPoints.Count; i++)
            {
                if (SKPoint.Distance(_matrixedPoints[i], point) < realMargin)
                    return i;
            }
            return null;
        }

        /// <summary>
        /// Move a point of a measure element to a new point
        /// </summary>
        public virtual bool MoveSinglePoint(int pointIndex, Point newLocation)
        {
            // Returns false for an index out of range or for a bounded location equal to the
            // current one, so no change is raised when nothing moves.
            if (pointIndex >= 0 && pointIndex < Points.Count)
            {
                var boundedPoint = newLocation.GetBoundedPoint();

                if (boundedPoint.Distance(Points[pointIndex]) != 0)
                {
                    // Assigning through the indexer raises a replace change, which refreshes the
                    // screen points and the measure.
                    Points[pointIndex] = boundedPoint;
                    return true;
                }
            }
            return false;
        }

        /// <param name="newLocation">Point que doit occuper le point de texte</param>
        public virtual bool MoveShape(Point newLocation)
        {
            _isMeasureComputationActivated = false;

            // The offset is measured from the pastille, so the label lands on newLocation and
            // every point shifts by that same offset through GetBoundedPoints.
            var xOffset = newLocation.X - PastillePoint.X;
            var yOffset = newLocation.Y - PastillePoint.Y;

            var boudedPoints = Points.GetBoundedPoints(xOffset, yOffset);
            Points.Clear();
            Points.AddRange(boudedPoints);

            _isMeasureComputationActivated = true;

            // Always reports a move.
            return true;
        }

        public abstract bool AddPoint(double x, double y);

        public abstract void ComputeMeasure(bool computePastilleLocation = true);

        /// <summary>
        /// Plain conversion of PastillePoint, which subclasses can override to place the label
        /// differently.
        /// </summary>
        public virtual void ComputeMatrixedPastillePoint()
        {
            MatrixedPastillePoint = GetMatrixedPoint(PastillePoint);
        }

        # endregion
    }
}
