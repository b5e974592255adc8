/*
 * Abstract popup base for measuring on a plan, hosting two SkiaSharp canvases, a background one
 * and a drawing one, whose paint events are forwarded to the view model. Subclasses implement
 * touch handling and can use the touch fields with ThresholdPassed to tell a drag from a tap.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BatMobile.SDK;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.PhotoGallery.Annotation;
using BatMobile.SDK.Effects.TouchTracking;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Plan.Mesure
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public abstract partial class PlanMesurePopupBase : PopupPageBase
    {
		protected SKCanvasView _canvasBackView => canvasBackView;
        protected SKCanvasView _canvasDrawingView => canvasDrawingView;

		protected PlanMesureViewModelBase _viewModel;
		
		protected float _moveThreshold = 30;
		protected Dictionary<long, SKPoint> _touchDictionary = new Dictionary<long, SKPoint>();        
        protected SKPoint _firstTouch;
        protected bool _moved;

        public PlanMesurePopupBase(PlanMesureViewModelBase viewModel)
        {
            _viewModel = viewModel;
            // The lambda reads canvasBackView only when invoked, because the field is still unset
            // until InitializeComponent runs below.
            viewModel.BackgroundCanvasHelper = new AnnotationSKCanvasViewHelper(() => canvasBackView);

            viewModel.UnitChanged += new WeakEventHandler<EventArgs>(OnUnitChanged).Handler;

            BindingContext = viewModel;
            
            InitializeComponent();
            // unitPicker exists only after InitializeComponent, so this subscription must follow
            // it.
            unitPicker.SizeChanged += new WeakEventHandler<EventArgs>(UnitPicker_SizeChanged).Handler;
        }

        private void UnitPicker_SizeChanged(object sender, EventArgs e)
        {
            // Senders other than a Frame leave PickerHeight unchanged.
            if(sender is Frame frame)
            {
                _viewModel.PickerHeight = frame.Height;
            }
        }

        protected virtual void OnUnitChanged(object sender, EventArgs e)
        {
            // A unit change repaints only the drawing canvas, not the background.
            canvasDrawingView.InvalidateSurface();
        }
        
        protected bool ThresholdPassed(SKPoint point)
		{
			// Each axis is checked separately: with threshold 30 and first touch (100,100),
			// (120,125) fails but (131,100) passes; a threshold of 0 always passes.
			return (_moveThreshold == 0 || Math.Abs(point.X - _firstTouch.X) > _moveThreshold || Math.Abs(point.Y - _firstTouch.Y) > _moveThreshold);
        }

        protected void CanvasBackView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
			_viewModel.OnCanvasBackViewPaintSurface(e.Surface, e.Info);
        }

        protected void CanvasDrawingView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            _viewModel.OnCanvasDrawingViewPaintSurface(e.Surface, e.Info);
        }

		public abstract void OnTouchEffectAction(object sender, TouchActionEventArgs e);
    }
}
