/*
 * Canvas view model for a distance measurement drawn as a polyline. Every change to Points
 * recomputes Distance and moves the pastille to the polyline's center. A newly built instance
 * whose stored model already has two or more points computes its distance but keeps the pastille
 * at the stored position, mapped through the alignment matrix. Matrix updates then refresh the
 * pastille's on-screen position.
 */
using System.Linq;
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
	public class AuditCanvasMeterElementViewModel : AuditCanvasComplexElementViewModel
	{
		/// <summary>
		/// At least two points are needed to form a measurable segment.
		/// </summary>
		public override bool CanValidate => Points.Count > 1;

		public double Distance { get; protected set; }

		public override AuditCanvasElementViewModelBase Clone()
		{
			// The clone is built without a position and then receives copies of the points and
			// pastille positions.
			var result = new AuditCanvasMeterElementViewModel(ItemVM as AuditMeterElementItemViewModel, _matrix,
				_alignementMatrix, CurrentUnit, PlanScale, _planSize, false)
			{
				Points = new ObservableCollectionExtended<Point>(ClonePoints()),
				PastillePoint = new Point(PastillePoint.X, PastillePoint.Y),
				MatrixedPastillePoint = new SKPoint(MatrixedPastillePoint.X, MatrixedPastillePoint.Y),
				IsHiddenForAnotherEdition = IsHiddenForAnotherEdition
			};

			return result;
		}

		/// <summary>
		/// Meter elements accept any number of points; each addition triggers a distance recompute
		/// through the collection change handler.
		/// </summary>
		public override bool AddPoint(double x, double y)
		{
			Points.Add(new Point(x, y));
			return true;
		}

		public AuditCanvasMeterElementViewModel(AuditMeterElementItemViewModel itemVM, PlanTransformationMatrix matrix,
			SKMatrix alignementMatrix, MeasureUnitViewModel unit, double planScale, Size planSize,
			bool hasPosition = true) : base(itemVM, matrix, alignementMatrix, unit, planScale, planSize, hasPosition)
		{
			if (itemVM.Model is MeterAuditElement meterElement && meterElement.Points.Count > 1)
			{
				ComputeDistance(false);
				PastillePoint =
					PointTools.TransformedPosition(new Point(itemVM.PositionX, itemVM.PositionY), alignementMatrix)
						.Item1;
				ComputeMatrixedPastillePoint();
			}
		}

		protected override void SetMatrixedPoints()
		{
			base.SetMatrixedPoints();
			// After the base recomputes the on-screen points, the pastille's on-screen position is
			// derived again.
			ComputeMatrixedPastillePoint();
		}

		protected override void Points_CollectionChanged(object sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			base.Points_CollectionChanged(sender, e);
			ComputeDistance();
		}

		/// <summary>
		/// The gate checks the stored model's point count and requires a unit; the distance itself
		/// is only refreshed while _isMeasureComputationActivated is set.
		/// </summary>
		public void ComputeDistance(bool computePastilleLocation = true)
		{
			if (ItemVM.Model is MeterAuditElement meterElement && meterElement.Points.Count > 1 && CurrentUnit != null)
			{
				if (_isMeasureComputationActivated)
				{
					// Points are converted to absolute plan coordinates with _planSize, measured
					// with the scale, then converted to the current unit. A non-positive scale
					// yields 0.
					Distance = PlanScale > 0
						? CurrentUnit.GetValue(Points.ToAbsolut(_planSize).ToList().MeasureDistance(PlanScale))
						: 0;
				}

				if (computePastilleLocation)
				{
					PastillePoint = Points.ToAbsolut(_planSize).ToList().GetCenterPolyline().ToRelative(_planSize);
					ComputeMatrixedPastillePoint();
				}
			}
		}
	}
}
