/*
 * Scale meter shape used during plan calibration, whose ComputeMeasure only repositions
 * PastillePoint at the centre of the polyline.
 */
using System.Linq;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.PdfViewer;
using SkiaSharp;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.Mesure.ScaleEditor
{
    public class EditScaleElementViewModel: MeasureMeterElementViewModel
    {
        public EditScaleElementViewModel(PlanTransformationMatrix matrix, SKMatrix alignementMatrix, MeasureUnitViewModel unit, double planScale, Size planSize) : base(matrix, alignementMatrix, unit, planScale, planSize) {}

        public override void ComputeMeasure(bool computePastilleLocation = true)
        {
            if (Points.Count > 1 && CurrentUnit != null)
            {
                if (computePastilleLocation)
                {
                    // This requires at least two points and a unit. The centre is found in
                    // absolute pixel coordinates and converted back to relative ones before the
                    // matrixed copy is refreshed.
                    PastillePoint = PointTools.ToRelative(PointTools.GetCenterPolyline(PointTools.ToAbsolut(Points, _planSize).ToList()), _planSize);
                    ComputeMatrixedPastillePoint();
                }
            }
        }
    }
}
