/*
 * Represents a length measurement drawn as a polyline on a plan, with a pastille (label marker)
 * placed along it. Points can be appended at any time. ComputeMeasure maps them through ToAbsolut
 * with _planSize, measures them with PlanScale, and converts the result with CurrentUnit.GetValue,
 * which treats its input as metres. The pastille is then placed at the GetCenterPolyline result,
 * mapped back through ToRelative, and its matrixed copy is refreshed. Clone rebuilds an instance
 * from the same construction arguments plus copied points.
 */
using BatMobile.SDK.Utils;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using SkiaSharp;
using System.Linq;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.Mesure
{
    public class MeasureMeterElementViewModel : MeasureElementViewModelBase
    {

		#region Properties

		public virtual double Distance { get; set; }

		#endregion

		#region Ctor

		public MeasureMeterElementViewModel(PlanTransformationMatrix matrix, SKMatrix alignementMatrix, MeasureUnitViewModel unit, double planScale, Size planSize)
			: base(matrix, alignementMatrix, unit, planScale, planSize)
        {
            
        }
        #endregion

        #region Method
        /// <summary>
        /// Copies the points and both pastille points but not Distance, so the clone reports 0
        /// until ComputeMeasure runs on it. The same matrices and CurrentUnit instance are passed
        /// to the new constructor.
        /// </summary>
        public override MeasureElementViewModelBase Clone()
        {
            var measureMeterElementViewModel = new MeasureMeterElementViewModel(
            _matrix,
	            _alignementMatrix,
	            CurrentUnit,
	            PlanScale,
	            _planSize)
            {
                Points = new ObservableCollectionExtended<Point>(ClonePoints()),
            };
            measureMeterElementViewModel.PastillePoint = new Point(PastillePoint.X, PastillePoint.Y);
            measureMeterElementViewModel.MatrixedPastillePoint = new SKPoint(MatrixedPastillePoint.X, MatrixedPastillePoint.Y);
            return measureMeterElementViewModel;
        }

        /// <summary>
        /// Puts no limit on the point count and always reports success; each call extends the
        /// polyline by one segment once two points exist.
        /// </summary>
        public override bool AddPoint(double x, double y)
        {
            Points.Add(new Point(x, y));
            return true;
        }

        public override void ComputeMeasure(bool computePastilleLocation = true)
        {
            // Needs at least two points and a unit; otherwise Distance and the pastille keep their
            // previous values.
            if (Points.Count <= 1 || CurrentUnit == null)
                return;

	        // When the base-class flag is off, Distance keeps its last value but the pastille can
	        // still be moved below.
	        if (_isMeasureComputationActivated)
	        {
		        // A PlanScale of zero or less yields 0 instead of a measurement. If
		        // MeasureDistance returns 2.5 and the unit is Foot, then 2.5 × 3.2808 = 8.202,
		        // which rounds to 8.2.
		        Distance = PlanScale > 0 ? CurrentUnit.GetValue(Points.ToAbsolut(_planSize).ToList().MeasureDistance(PlanScale)) : 0;
	        }

			if (computePastilleLocation)
            {
                // The centre is found in absolute coordinates and converted back with ToRelative,
                // so PastillePoint is stored in the same space as Points.
                PastillePoint = Points
                    .ToAbsolut(_planSize)
                    .ToList()
                    .GetCenterPolyline()
                    .ToRelative(_planSize);
                ComputeMatrixedPastillePoint();
            }
        }
        #endregion
    }
}
