/*
 * Extends the canvas element base with a measurement unit, a plan scale, a plan size and a
 * pastille point kept in its own field. It also adds paints for filled strokes, a tag background
 * and text. Points are converted between the item model's coordinates and canvas coordinates
 * through the alignment matrix. InitPoints applies the matrix when loading, and each later change
 * to the collection writes the whole list back through the inverted matrix, replacing the item
 * model's points.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BatMobile.FormTemplates.Audit;
using BatMobile.SDK.Utils;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Plan.Mesure;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Viewer
{
    public abstract class AuditCanvasComplexElementViewModel : AuditCanvasElementViewModelBase
    {
        #region Properties

        public MeasureUnitViewModel CurrentUnit
        {
            get => _currentUnit;
            set
            {
                _currentUnit = value;
                OnPropertyChanged(nameof(CurrentUnit));
            }
        }

        public double PlanScale
        {
            get => _planScale;
            set
            {
                _planScale = value;
                OnPropertyChanged(nameof(PlanScale));
            }
        }

        /// <summary>
        /// Stored in its own field instead of the base's first-point value, so it can be set and
        /// copied independently of the points.
        /// </summary>
        public override Point PastillePoint
        {
            get => _pastillePoint;
            set
            {
                _pastillePoint = value;
                OnPropertyChanged(nameof(PastillePoint));
            }
        }

        public SKPaint StrokeFillPaint { get; protected set; }

        public SKPaint TagBackgroundPaint { get; protected set; }

        public SKPaint TextPaint { get; protected set; }

        #endregion

        #region Protected members

        protected MeasureUnitViewModel _currentUnit;

        protected double _planScale;

        protected Size _planSize;

        protected Point _pastillePoint;

        #endregion

        #region Constructors

        /// <summary>
        /// The base constructor runs first and may call InitPoints before PlanScale, CurrentUnit
        /// and _planSize are assigned here, so InitPoints must not depend on them.
        /// </summary>
        public AuditCanvasComplexElementViewModel(
            AuditElementPlanItemViewModel itemVM,
            PlanTransformationMatrix matrix,
            SKMatrix alignementMatrix,
            MeasureUnitViewModel unit,
            double planScale,
            Size planSize,
            bool hasPosition = true)
            : base(itemVM, matrix, alignementMatrix, hasPosition)
        {
            PlanScale = planScale;
            CurrentUnit = unit;
            _planSize = planSize;
        }

        #endregion
        #region Abstract/Virtual/Override members

        protected override void InitPoints()
        {
            if (ItemVM is AuditComplexElementItemViewModel ComplexElementItemVM)
            {
                // TransformedPosition returns a tuple, and its first item is the aligned point.
                foreach (var P in ComplexElementItemVM.Points)
                    Points.Add(new Point(P.X, P.Y).TransformedPosition(_alignementMatrix).Item1);
            }

            // Called directly because the CollectionChanged handler is attached only after
            // InitPoints returns, so the adds above do not recompute matrixed points.
            SetMatrixedPoints();
        }

        protected override void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.Points_CollectionChanged(sender, e);
            if (ItemVM is AuditComplexElementItemViewModel ComplexElementItemVM)
            {
                // The inverse undoes the alignment so the item model keeps its unaligned
                // coordinates; the list is rebuilt from scratch on every change, including the
                // empty state after a Clear.
                var inverse = _alignementMatrix.Inverted();
                ComplexElementItemVM.Points.Clear();
                ComplexElementItemVM.Points.AddRange(Points.Select(
                                                         (p) =>
                                                             new Point(p.X, p.Y).TransformedPosition(inverse).Item1));
            }
        }

        public override void ComputePaints()
        {
            base.ComputePaints();
            // Built after the base paints so that all paints follow the current StatusColor.
            StrokeFillPaint = AuditCanvasHelper.GetPaint(SKPaintStyle.StrokeAndFill, StatusColor, 1d);
            TagBackgroundPaint = AuditCanvasHelper.GetPaint(SKPaintStyle.Fill, Color.White, 1f, .8);
            TextPaint = AuditCanvasHelper.GetTextPaint(StatusColor);
        }

        #endregion

        /// <summary>
        /// Unlike the base version, this also copies the pastille point; the Clear and AddRange
        /// each trigger the write-back to the item model.
        /// </summary>
        public override void SetState(AuditCanvasElementViewModelBase element)
        {
            Points.Clear();
            Points.AddRange(element.Points);
            PastillePoint = element.PastillePoint;
        }

        /// <summary>
        /// Recomputes only the pastille's canvas position, leaving the cached vertex positions as
        /// they are.
        /// </summary>
        public virtual void ComputeMatrixedPastillePoint()
        {
            MatrixedPastillePoint = GetMatrixedPoint(PastillePoint);
        }
    }
}
