/*
 * Draws the audit view model's visible shapes on a Skia canvas layered over a PDF view, sends
 * touches and taps to that view model, and places a tooltip frame beside the selected shape. When
 * the binding context changes, the layer subscribes to the view model's redraw and selection
 * events, which redraw the canvas or recompute the tooltip bounds. A touch gesture stores the
 * press point, the press time and the touched shape at Pressed, reads them at Moved and clears
 * them at Released. Matrix changes are pushed into the view model before the canvas is redrawn.
 */
using System;
using System.ComponentModel;
using System.Linq;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using SolbeRia.XForms;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.PdfViewer.Layers;
using SolbeRia.XForms.SDK.Utils;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Controls;
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Audit.Viewer
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AuditLayer : SolbeRia.XForms.PdfViewer.Layers.CanvasPdfContentLayer
	{
		/// <summary>
		/// Last allocated size, used by OnSizeAllocated to skip repeated allocations and to detect
		/// width changes.
		/// </summary>
		private double _width;
        private double _height;

        private PageOrientation _orientation;
        /// <summary>
        /// Press location and time, compared by CheckIsTap to tell a tap from a drag.
        /// </summary>
        private SKPoint _startMovePoint;
        private DateTime _startMoveTime;
        private Rectangle _tooltipBounds;
        /// <summary>
        /// Set once TryMovePoint succeeds during a drag, passed to HandleTouchReleased, then reset.
        /// </summary>
        protected bool _moved;

        /// <summary>
        /// Shape and point index hit at Pressed, or null when the press hit no point.
        /// </summary>
        protected Tuple<AuditCanvasElementViewModelBase, int> _touchedShape;

        public bool IsPdfLoaded
        {
            get { return (bool)GetValue(IsPdfLoadedProperty); }
            set { SetValue(IsPdfLoadedProperty, value); }
        }

        public AuditCanvasViewModel AuditViewModel
        {
            get
            {
                return BindingContext as AuditCanvasViewModel;
            }
        }

        public Command<TestTouchArgs> TestTouchCommand { get; set; }

        public Rectangle TooltipBounds
        {
            get { return _tooltipBounds; }
            set
            {
                _tooltipBounds = value;
                OnPropertyChanged(nameof(TooltipBounds));
            }
        }

        public PageOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                _orientation = value;
                OnPropertyChanged(nameof(Orientation));
            }
        }
			
		public AuditLayer ()
		{
            TestTouchCommand = new Command<TestTouchArgs>(TestTouchLocation);

            InitializeComponent ();
            // With no view model bound yet, this yields bounds at the origin with auto size.
            this.ComputeTooltipBounds();
		}

        public event EventHandler MatrixChanged;
        public event EventHandler TooltipSizeChanged;

        private void OnRedrawRequested(object sender, EventArgs e)
        {
            this.canvasView.InvalidateSurface();
        }

        private async void CanvasView_Touch(object sender, SKTouchEventArgs e)
        {
            var pt = e.Location;
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:

                    _startMovePoint = pt;
                    _startMoveTime = DateTime.Now;

                    AuditCanvasElementViewModelBase shape;
                    int? pointIndex;
                    // The pair is kept only when both a shape and a point index are found; marking
                    // the event handled keeps SkiaSharp delivering this gesture's Moved and
                    // Released events to the canvas.
                    this.AuditViewModel.HandleTouch(pt, out shape, out pointIndex);
                    if (shape != null && pointIndex != null)
                    {
                        _touchedShape = new Tuple<AuditCanvasElementViewModelBase, int>(shape, pointIndex.Value);
                        e.Handled = true;
                    }
                    else if (_touchedShape != null)
                    {
                        _touchedShape = null;
                    }
                    break;
                case SKTouchAction.Moved:
                    // Points move only in edit mode and once the gesture stops counting as a tap,
                    // so a move 5 units away 50 ms after the press is ignored.
                    if (_touchedShape != null && this.AuditViewModel.IsInEdition && !CheckIsTap(pt))
                    {
                        if (this.AuditViewModel.TryMovePoint(_touchedShape.Item1, _touchedShape.Item2, e.Location))
                        {
                            _moved = true;
                        }
                    }
                    break;
                case SKTouchAction.Released:
                case SKTouchAction.Cancelled:
                    // Cancelled follows the same path as Released, and the state is cleared
                    // afterwards so the next press starts fresh.
                    await this.AuditViewModel.HandleTouchReleased(pt, _moved);
                    _touchedShape = null;
                    _moved = false;
                    break;
            }
        }

        private bool CheckIsTap(SKPoint pt)
        {
            var distance = SKPoint.Distance(pt, _startMovePoint);

            // A tap stays within 20 units and 100 ms: 15 units after 80 ms is a tap, while 15
            // units after 150 ms is not, so dragging can start.
            return distance < 20 && (DateTime.Now - _startMoveTime).TotalMilliseconds < 100;
        }

        private void SKCanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;

            // The surface is cleared on each pass, and shapes hidden for another edition are
            // skipped.
            canvas.Clear();

            if (this.AuditViewModel != null)
            {
                foreach (var shape in this.AuditViewModel.Shapes.Where(s => s.IsHiddenForAnotherEdition == false))
                {
                    shape.DrawElement(canvas);
                }
            }
        }
       
        private void OnTooltipPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.AuditViewModel != null)
            {
                // Only tooltip width or height changes recompute bounds, and TooltipSizeChanged is
                // raised with a null sender.
                if (e.PropertyName.Equals(VisualElement.WidthProperty.PropertyName) || e.PropertyName.Equals(VisualElement.HeightProperty.PropertyName))
                {
                    ComputeTooltipBounds();
                    TooltipSizeChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        private void ComputeTooltipBounds()
        {
            var x = 0.0;
            var y = 0.0;

            if (AuditViewModel != null)
            {
                // With an off-plan shape selected, this returns early and keeps the previous
                // bounds.
                if (AuditViewModel.SelectedShapeOffPlan != null && TooltipBounds != null)
                {
                    return;
                }

                if (this.AuditViewModel.SelectedShape != null)
                {
                    // The pastille point already has the matrix applied and is converted to
                    // virtual pixels before placement.
                    var pt = this.AuditViewModel.SelectedShape.MatrixedPastillePoint;
                    var xOut = pt.X.ToVirtualPixel();
                    var yOut = pt.Y.ToVirtualPixel();
                    x = xOut;
                    y = yOut;
                    var _pastilleRadius = 20;
                    var tooltipOffset = _pastilleRadius - 10;
                    // Flags whether a tooltip centred on x would cross the left or right edge, or
                    // one placed above would cross the top; with width 200 and x 50, 50 - 100 < 0
                    // marks the left edge.
                    var isTooltipOversizedOnLeft = (x - this.tooltipFrame.Width / 2) < 0;
                    var isTooltipOversizedOnRight = (x + this.tooltipFrame.Width / 2) > this.Bounds.Width;
                    var isTooltipOversizedOnTop = ((y - this.tooltipFrame.Height) - tooltipOffset) < 0;

                    // Near the top the tooltip goes below the marker: shifted left at the right
                    // edge, right at the left edge, otherwise centred.
                    if (isTooltipOversizedOnTop)
                    {
                        if (isTooltipOversizedOnRight)
                        {
                            // Example: width 200 and x 700 give x = 700 - 210 = 490, and y moves
                            // down 10.
                            x -= this.tooltipFrame.Width + tooltipOffset;
                            y += tooltipOffset;
                        }
                        else if (isTooltipOversizedOnLeft)
                        {
                            x += tooltipOffset;
                            y += tooltipOffset;
                        }
                        else
                        {
                            x -= this.tooltipFrame.Width / 2;
                            y += _pastilleRadius;
                        }
                    }
                    else if (isTooltipOversizedOnLeft)
                    {
                        // At the left edge the tooltip sits right of the marker, vertically
                        // centred; for y 580, height 100 and bounds 600, y becomes 530, and since
                        // 630 > 600 it is raised to 440 while x moves back 10.
                        x += _pastilleRadius;
                        y -= this.tooltipFrame.Height / 2;

                        if ((y + this.tooltipFrame.Height) > this.Bounds.Height)
                        {
                            x -= tooltipOffset;
                            y -= (this.tooltipFrame.Height - tooltipOffset);
                        }
                    }
                    else if (isTooltipOversizedOnRight)
                    {
                        // Mirrors the left-edge case, placing the tooltip left of the marker.
                        x -= this.tooltipFrame.Width + _pastilleRadius;
                        y -= this.tooltipFrame.Height / 2;

                        if ((y + this.tooltipFrame.Height) > this.Bounds.Height)
                        {
                            x += tooltipOffset;
                            y -= (this.tooltipFrame.Height - tooltipOffset);
                        }
                    }
                    else
                    {
                        // Default placement is centred above: x 300, y 300, width 200, height 100
                        // give (200, 180).
                        x -= this.tooltipFrame.Width / 2;
                        y -= this.tooltipFrame.Height + _pastilleRadius;
                    }
                }
            }
            
            // Only the position is computed; AutoSize lets AbsoluteLayout size the tooltip frame.
            this.TooltipBounds = new Rectangle(x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
        }

        private void OnSelectedShapeChanged(object sender, EventArgs e)
        {
            this.ComputeTooltipBounds();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.AuditViewModel != null)
            {
                // Hooks the newly bound view model's redraw and selection events so the canvas and
                // the tooltip follow it.
                this.AuditViewModel.RedrawRequested += new WeakEventHandler<EventArgs>(this.OnRedrawRequested).Handler;
                this.AuditViewModel.SelectedShapeChanged += new WeakEventHandler<EventArgs>(this.OnSelectedShapeChanged).Handler;
            }

            // AuditViewModel is derived from BindingContext, so bindings to it must be notified
            // explicitly.
            OnPropertyChanged(nameof(AuditViewModel));
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (this.AuditViewModel != null)
            {
                // A width or height change redraws the canvas once a view model is bound.
                if (propertyName.Equals("Width") || propertyName.Equals("Height"))
                {
                    this.canvasView.InvalidateSurface();
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
		{
			// The previous width is captured before the stored size is overwritten.
			var oldWidth = _width;
			base.OnSizeAllocated (width, height);

			if (Equals (_width, width) && Equals (_height, height))
				return;
			_width = width;
			_height = height;
			if (Equals (oldWidth, -1D))
				return;

			// Orientation is recomputed only when the width differs, so a height-only change
			// leaves it unchanged.
			if (Equals(width, oldWidth))
				return;
			
            this.Orientation = PageOrientationExtention.FromSize(width, height);
		}

        public Xamarin.Forms.Size GetTooltipSize()
        {
            // Returns zero for each dimension when the tooltip frame is absent.
            return new Size(this.tooltipFrame?.Width ?? 0.0, this.tooltipFrame?.Height ?? 0.0);
        }

        public void PdfViewSingleTapped(object sender, PointEventArgs e)
        {
            var p = e.Point;
            // Only points with both coordinates in the 0 to 1 range reach the view model, and the
            // canvas redraws only when HandleSingleTapped returns true.
            if (p.X >= 0 && p.X <= 1 && p.Y >= 0 && p.Y <= 1)
            {
                if (this.AuditViewModel != null)
                {
                    if (this.AuditViewModel.HandleSingleTapped(new SKPoint((float)e.Point.X, (float)e.Point.Y)))
                    {
                        this.canvasView.InvalidateSurface();
                    }
                }
            }
        }

        public async void PdfViewLongTapped(object sender, PointEventArgs e)
        {
            // A long tap requires edit rights and a point that GeometryHelper reports as not
            // overflowing.
            if (this.AuditViewModel != null && this.AuditViewModel.CanProfilEdit && GeometryHelper.CheckPositionOverflow(e.Point) == OverflowPosition.None)
            {
                await this.AuditViewModel?.HandleLongTapped(e.Point);
            }
        }

        public override void OnMatrixChanged()
        {
            if (this.AuditViewModel != null)
            {
                // The matrix is set before redrawing so shapes draw with it; the tooltip is
                // recomputed only while shown, because it follows the pastille point.
                this.AuditViewModel.SetMatrix(this.Matrix);
                this.canvasView.InvalidateSurface();

                if (this.AuditViewModel.IsTooltipShown)
                {
                    ComputeTooltipBounds();
                }
            }

            MatrixChanged?.Invoke(this, null);
        }

        public void TestTouchLocation(TestTouchArgs args)
        {
            var pt = args.Location;
            AuditCanvasElementViewModelBase shape;
            int? pointIndex;

            // Hit-tests without touching the gesture state; Touched reports whether any shape was
            // found, and the point index is ignored.
            this.AuditViewModel.GetTouchedShape(new SKPoint((float)pt.X, (float)pt.Y), out shape, out pointIndex);

            args.Touched = shape != null;
            return;
        }
    }
}
