/*
 * Canvas view model for a single-point element. Its only point is also its pastille, so the
 * pastille setters ignore assignments. InitPoints seeds the point from the item's stored position,
 * mapped through the alignment matrix. AddPoint accepts only the first point and writes it back to
 * the model.
 */
using System.Linq;
using BatMobile.SDK.Utils;
using BatMobile.Site.Audit.Elements.ViewModel;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using SkiaSharp;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Viewer
{
	public class AuditCanvasSimpleElementViewModel : AuditCanvasElementViewModelBase
	{
		public override bool CanValidate => Points.Count == 1;

		/// <summary>
		/// Falls back to the origin when there are no points; assignments are discarded.
		/// </summary>
		public override Point PastillePoint
		{
			get => Points?.FirstOrDefault() ?? new Point();
			set { }
		}

		public override SKPoint MatrixedPastillePoint
		{
			get => _matrixedPoints?.FirstOrDefault() ?? new SKPoint();
			set { }
		}

		public AuditCanvasSimpleElementViewModel(AuditElementPlanItemViewModel itemVM, PlanTransformationMatrix matrix,
			SKMatrix alignementMatrix, bool hasPosition = true) : base(itemVM, matrix, alignementMatrix, hasPosition)
		{
		}

		protected override void InitPoints()
		{
			Points.Add(PointTools.TransformedPosition(new Point(ItemVM.PositionX, ItemVM.PositionY), _alignementMatrix)
				.Item1);
			SetMatrixedPoints();
		}

		public override bool AddPoint(double x, double y)
		{
			if (Points.Any())
			{
				// A second point is refused, leaving the existing one in place.
				return false;
			}

			var newPoint = new Point(x, y);
			Points.Add(newPoint);

			// The new position is written straight to the model so the stored element follows the
			// placed point.
			Model.PositionX = newPoint.X;
			Model.PositionY = newPoint.Y;
			return true;
		}

		public override AuditCanvasElementViewModelBase Clone()
		{
			return new AuditCanvasSimpleElementViewModel(ItemVM, _matrix, _alignementMatrix, false)
			{
				Points = new ObservableCollectionExtended<Point>(ClonePoints()),
				IsHiddenForAnotherEdition = IsHiddenForAnotherEdition
			};
		}
	}
}
