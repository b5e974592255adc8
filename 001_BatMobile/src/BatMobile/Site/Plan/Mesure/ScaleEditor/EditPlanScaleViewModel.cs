/*
 * Drives plan scale calibration. It places a two-point scale meter on the plan and keeps the
 * meter's length value in step with the shown value. The user can change that value through a
 * popup, and Save stores the resulting scale on the plan. InitEditScaleMode must run first so the
 * meter exists before ScaleValue, OpenScaleValueEditorAsync or Save use it.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.Mesure.ScaleEditor
{
    public class EditPlanScaleViewModel : ObservableObject
    {
        private double _scaleValue;
        public MeasureUnitViewModel MeasureUnitVM => _measureVM.CurrentUnit;

        public double ScaleValue
        {
            get => _scaleValue;
            set
            {
                // The meter's distance and scale are written even when the value is unchanged;
                // only a real change raises the notification and redraws.
                _scaleMeter.Distance = value;
                _scaleMeter.PlanScale = value;
                if (value != _scaleValue)
                {
                    _scaleValue = value;
                    OnPropertyChanged(nameof(ScaleValue));
                    _measureVM.Redraw();
                }
            }
        }

        private MeasureViewModel _measureVM;
        private EditScaleElementViewModel _scaleMeter;

        public EditPlanScaleViewModel(MeasureViewModel measureVM)
        {
            _measureVM = measureVM;
        }

        private void InitScaleIfNeeded()
        {
            // Only an empty meter is seeded, so points that are already placed are kept.
            if (_scaleMeter.Points.Count == 0)
            {
                PlanModel plan = _measureVM.PlanVM.Plan;
                // The start value is the plan's stored real length in the current unit, or the
                // unit's default when the stored length is 0.
                ScaleValue = plan.ActualRealLength == 0 ? _measureVM.CurrentUnit.GetDefaultScaleValue() : _measureVM.CurrentUnit.GetValue(plan.ActualRealLength);

                float distFromCenter = 100;

                if (plan.ActualPlanScale != 0)
                {
                    float oneUnitPixelsDist = (float)_measureVM.CurrentUnit.GetMeterValue((float)plan.ActualPlanScale);
                    float scaleMeterDistance = oneUnitPixelsDist * (float)ScaleValue;
                    // Halves pixels and value together until the meter fits the plan width; for
                    // example, 800 px on a 500 px wide plan becomes 400 px, and the value is
                    // halved once.
                    while (scaleMeterDistance > _measureVM.PlanSize.Width)
                    {
                        scaleMeterDistance /= 2;
                        ScaleValue /= 2;
                    }
                    distFromCenter = (scaleMeterDistance / 2);
                }

                // The endpoints are centred horizontally and stored as fractions of the width;
                // with width 1000 and offset 100 they are 0.4 and 0.6, both at half height.
                double xMin = (_measureVM.PlanSize.Width / 2 - distFromCenter) / _measureVM.PlanSize.Width;
                double xMax = (_measureVM.PlanSize.Width / 2 + distFromCenter) / _measureVM.PlanSize.Width;
                
                _scaleMeter.AddPoint(xMin, 0.5);
                _scaleMeter.AddPoint(xMax, 0.5);
                _measureVM.Redraw();
            }
        }

        public void InitEditScaleMode()
        {
            if (_measureVM.IsInEditScaleMode)
            {
                _measureVM.CreateElementFromTypeAsync(MeasureType.Polyline);
                if (_measureVM.MeasureShape is EditScaleElementViewModel scaleMeter)
                {
                    _scaleMeter = scaleMeter;

                    InitScaleIfNeeded();
                }
            }
        }

        public async Task OpenScaleValueEditorAsync()
        {
            PlanScaleValueEditorViewModel editorVM = new PlanScaleValueEditorViewModel(_measureVM.CurrentUnit, ScaleValue);
            ScaleValue = await editorVM.EditValue();
        }

        public async Task Save()
        {
            double oneMeterScaleValue = _measureVM.CurrentUnit.GetMeterValue(ScaleValue);
            // The value is converted to meters, and PointTools.MeasureDistance is applied to the
            // meter's absolute endpoints together with that meter value. The result becomes the
            // local plan scale, the meter value becomes the local real length, and the plan is
            // then saved.
            double oneMeterPixelsDist = PointTools.MeasureDistance(PointTools.ToAbsolut(_scaleMeter.Points, _measureVM.PlanSize), oneMeterScaleValue);
            _measureVM.PlanVM.Plan.PlanScales.LocalPlanScale = oneMeterPixelsDist;
            _measureVM.PlanVM.Plan.PlanScales.LocalRealLength = oneMeterScaleValue;
            await _measureVM.PlanVM.Plan.SaveForImport();
        }
    }
}
