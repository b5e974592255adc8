/*
 * Draws a measurement shape and a scale bar over a PDF plan page and passes touches to the bound
 * MeasureViewModel. A press on canvasView grabs a shape point, later moves drag it once the
 * gesture is no longer a quick tap, and release or cancel ends the drag. Single and long taps come
 * from the PDF viewer already in normalized plan coordinates. Matrix changes go to the view model
 * and repaint both canvases, and the view model requests repaints through RedrawRequested.
 */
using System;
using System.Linq;
using BatMobile.SDK.Utils;
using SolbeRia.XForms;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.PdfViewer.Layers;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using BatMobile.SDK.Controls;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Plan.Mesure
{
	public partial class MeasureLayer : CanvasPdfContentLayer
	{
        public event EventHandler MatrixChanged;
        public MeasureViewModel MeasureViewModel => BindingContext as MeasureViewModel;

        public Command<TestTouchArgs> TestTouchCommand { get; set; }

        SKPoint _startMovePoint;
        DateTime _startMoveTime;
        protected bool _moved = false;
        /// <summary>
        /// Pairs the shape with the index of the grabbed point; null when the press hit no point,
        /// which turns off dragging in the Moved case.
        /// </summary>
        protected Tuple<MeasureElementViewModelBase, int> _touchedShape;

        /// <summary>
        /// These paints read "AppColor" from the application resources when the layer is built, so
        /// that resource must exist before construction.
        /// </summary>
        protected SKPaint scalePaint = MeasureCanvasHelper.GetPaint(SKPaintStyle.Stroke, (Xamarin.Forms.Color)Application.Current.Resources["AppColor"], 1);
        protected SKPaint scaleTextPaint = MeasureCanvasHelper.GetTextPaint((Xamarin.Forms.Color)Application.Current.Resources["AppColor"], 1);

        public MeasureLayer()
        {
            TestTouchCommand = new Command<TestTouchArgs>(TestTouchLocation);
            InitializeComponent();
            BindableLayout.SetItemTemplate(unitsStack, CreateUnitTemplate());
        }

        void OnRedrawRequested(object sender, EventArgs e)
        {
            canvasView.InvalidateSurface();
            scaleCanvasView.InvalidateSurface();
        }

        async void CanvasView_Touch(object sender, SKTouchEventArgs e)
        {
            SKPoint pt = e.Location;

            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:
                    _startMovePoint = pt;
                    _startMoveTime = DateTime.Now;
                    // HandleTouch reports the index of the point under the finger. Marking the
                    // event handled keeps SkiaSharp delivering the Moved and Released events of
                    // this gesture to the canvas.
                    MeasureViewModel.HandleTouch(pt, out int? pointIndex);
                    if (pointIndex != null)
                    {
                        _touchedShape = new Tuple<MeasureElementViewModelBase, int>(MeasureViewModel.MeasureShape, (int)pointIndex);
                        e.Handled = true;
                    }
                    else
                    {
                        if (_touchedShape != null)
                            _touchedShape = null;
                    }
                    break;
                case SKTouchAction.Moved:
                    if (_touchedShape != null)
                    {
                        // A move within the tap window is treated as jitter, and _moved is set
                        // only if the view model accepts the new position.
                        if (!CheckIsTap(pt))
                        {
                            if (MeasureViewModel.TryMovePoint(_touchedShape.Item1, _touchedShape.Item2, TransformCanvasPosition(e.Location)))
                            {
                                _moved = true;
                            }
                        }
                    }
                    break;
                case SKTouchAction.Released:
                case SKTouchAction.Cancelled:

                    // Release and cancel both pass _moved so the view model can tell a drag from a
                    // tap; the drag state is cleared only after the await returns.
                    await MeasureViewModel.HandleTouchReleased(pt, _moved);
                    _touchedShape = null;
                    _moved = false;
                    break;
            }
        }

        /// <summary>
        /// Converts a touch pixel to virtual pixels, removes the matrix offset and divides by the
        /// matrix size, giving 0..1 plan coordinates. Example: X = 300 virtual, XTranslation = 100,
        /// Width = 400 gives 0.5.
        /// </summary>
        private Point TransformCanvasPosition(SKPoint point)
        {
            return new Point(
                            (point.X.ToVirtualPixel() - Matrix.XTranslation) / Matrix.Width,
                            (point.Y.ToVirtualPixel() - Matrix.YTranslation) / Matrix.Height);
        }

        bool CheckIsTap(SKPoint pt)
        {
			// Both limits must hold: under 20 touch units from the press and under 100 ms since
			// it.
			return SKPoint.Distance(pt, _startMovePoint) < 20 && (DateTime.Now - _startMoveTime).TotalMilliseconds < 100;
        }

		void SKCanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
		{
			var surface = e.Surface;
			var canvas = surface.Canvas;
            canvas.Clear();
			// With no view model or no shape the canvas is simply left cleared.
			MeasureViewModel?.MeasureShape?.DrawElement(canvas);
		}

        void OnScaleCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            if (MeasureViewModel != null)
            {
                SKSurface surface = e.Surface;
                SKCanvas canvas = surface.Canvas;
                canvas.Clear();

                float length = 0;
                var pad = 10.0f.ToPhysicalPixel();
                var symbolTextPadding = 8.0f.ToPhysicalPixel();

                SKRect size = new SKRect();
                // Four digits plus the unit symbol reserve a fixed label width beside the bar.
                scaleTextPaint.MeasureText("4444" + MeasureViewModel.CurrentUnit.Symbole, ref size);

                var textWidthWithPadding = size.Width + symbolTextPadding;

                var rectWidthMinCons = 40f.ToPhysicalPixel();

                var rectWidthMaxCons = 160f.ToPhysicalPixel();
                // The bar may use the smaller of the canvas width and a 160-unit cap, minus the
                // label width.
                var rectWidthMax = ((float)e.Info.Width).ToPhysicalPixel() > rectWidthMaxCons ? rectWidthMaxCons - textWidthWithPadding : ((float)e.Info.Width).ToPhysicalPixel() - textWidthWithPadding;

                var scaleValue = 1.0;

                GetScaleLength(rectWidthMinCons, rectWidthMax, out length, out scaleValue);

                if (length > 0)
                {
                    SKPath path = new SKPath();

                    // Half the stroke width is added to x so the left tick is not clipped at the
                    // canvas edge.
                    var strokeOffset = scalePaint.StrokeWidth / 2;
                    path.MoveTo(strokeOffset, 0);
                    path.LineTo(new SKPoint(strokeOffset, pad));

                    path.MoveTo(new SKPoint(strokeOffset, pad / 2));
                    path.LineTo(new SKPoint(strokeOffset + length, pad / 2));

                    path.MoveTo(new SKPoint(strokeOffset + length, 0));
                    path.LineTo(new SKPoint(strokeOffset + length, pad));

                    canvas.DrawPath(path, scalePaint);

                    // Subtracting MidY of the measured text bounds centres the label on the bar's
                    // middle line.
                    canvas.DrawText($"{scaleValue}{MeasureViewModel.CurrentUnit.MeasureUnit.GetScaleIndicatorUnit().GetSymbol()}", strokeOffset + length + symbolTextPadding, pad / 2 - size.MidY, scaleTextPaint);
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (MeasureViewModel != null)
            {
                // A weak handler, so the subscription alone does not keep this layer alive through
                // the view model.
                MeasureViewModel.RedrawRequested += new WeakEventHandler<EventArgs>((sender, args) => OnRedrawRequested(sender, args)).Handler;
            }

            OnPropertyChanged(nameof(MeasureViewModel));
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A size change repaints only the shape canvas, not the scale bar.
            if (MeasureViewModel != null && (propertyName.Equals(nameof(Width)) || propertyName.Equals(nameof(Height))))
            {
                canvasView.InvalidateSurface();
            }
        }

        /// <summary>
        /// Starts from a round value (50 for small units, else 1) and its pixel length, then halves
        /// or doubles both until the length fits. Example: 3 px per unit × 50 = 150 px with max 120
        /// gives 75 px for 25; 10 px × 1 with min 40 goes 20, then 40, for a value of 4.
        /// </summary>
        protected void GetScaleLength(float minLength, float maxLength, out float length, out double value)
        {
            length = 0;
            value = 0;

            if (MeasureViewModel != null && minLength > 0 && maxLength > 0)
            {
                value = MeasureViewModel.CurrentUnit.MeasureUnit.IsSmallUnit() ? 50 : 1;

                // Canvas pixels per plan width unit; Math.Max avoids a division by zero when the
                // plan size is unknown.
                var ratio = Math.Abs(canvasView.CanvasSize.Width / Math.Max(1, MeasureViewModel.PlanSize.Width));

                var realValue = MeasureViewModel.CurrentUnit.GetMeterValue(MeasureViewModel.PlanScale);

                var lengthForHundred = (float)(realValue * Matrix.Zoom * ratio);

                // This return also keeps the doubling loop below from running forever on a zero
                // length.
                if (lengthForHundred <= 0)
                {
                    return;
                }

                length = (float)(lengthForHundred * value);

                int scaleDevider = 2;

                if (length > maxLength)
                {
                    while (length > maxLength)
                    {
                        length = length / scaleDevider;
                        value = value / scaleDevider;
                    }
                }
                else if (length < minLength)
                {
                    while (length < minLength)
                    {
                        length = length * scaleDevider;
                        value = value * scaleDevider;
                    }
                }
            }
        }
        public void PdfViewSingleTapped(object sender, PointEventArgs e)
        {
            var touchPoint = new SKPoint((float)e.Point.X, (float)e.Point.Y);

            // The point is already normalized, so only taps inside the 0..1 page area are handled,
            // and a repaint happens only when the view model reports a change.
            var planPoint = e.Point;
            if(planPoint.X >= 0 && planPoint.X <= 1 && planPoint.Y >= 0 && planPoint.Y <= 1)
            { 
                if(MeasureViewModel != null && MeasureViewModel.HandleSingleTapped(touchPoint))
                    canvasView.InvalidateSurface();
            }
        }

        public async void PdfViewLongTapped(object sender, PointEventArgs e)
        {
            // Long taps outside the page bounds are ignored.
            if (MeasureViewModel != null && GeometryHelper.CheckPositionOverflow(e.Point) == OverflowPosition.None)
            {
                await MeasureViewModel?.HandleLongTapped(e.Point);
            }
        }

		public override void OnMatrixChanged()
		{
			if (MeasureViewModel != null)
			{
                // The view model gets the new matrix before the repaint, and MatrixChanged is
                // raised with null args even when no view model is bound.
                MeasureViewModel.SetMatrix(Matrix);
                canvasView.InvalidateSurface();
                scaleCanvasView.InvalidateSurface();
			}
			MatrixChanged?.Invoke(this, null);
		}

        public void TestTouchLocation(TestTouchArgs args)
        {
            var canvasPosition = args.Location;
            var canvasTouch = new SKPoint((float)canvasPosition.X, (float)canvasPosition.Y);

            // Touched is true when the given location hits a shape point; the location is passed
            // on without the matrix transform.
            args.Touched = MeasureViewModel.GetTouchedPoint(canvasTouch) != null;
        }
	}
}
