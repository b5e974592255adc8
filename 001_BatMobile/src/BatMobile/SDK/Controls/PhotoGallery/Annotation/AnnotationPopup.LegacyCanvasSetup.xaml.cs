/*
 * Runs the annotation popup page and connects it to its view model. The constructor hooks layout,
 * measure and property events so the canvases re-lay out or repaint, and copies touch-effect
 * settings into the view model. OnAppearing binds tool containers to the view model's tools,
 * re-attaches the paint and touch handlers, then requests a first paint. Each touch goes to the
 * view model first, and then the undo, redo and delete buttons are refreshed from its state.
 */
using System;
using SolbeRia.Annotations;
using System.Linq;
using BatMobile.Skeleton;
using SolbeRia.Annotations.Tools;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using PointF = SkiaSharp.SKPoint;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    public partial class AnnotationPopup : PopupPageBase
    {
        public AnnotationPopup()
        {
            InitializeComponent();

            SKCanvasViewCanvas.EnableTouchEvents = ViewModel.True;
            
            // Location and size changes both force a canvas re-layout, so the canvas follows
            // LayoutRoot.
            LayoutRoot.LocationChanged += CanvasView_LayoutChanged;
            LayoutRoot.SizeChanged += CanvasView_LayoutChanged;
            
            ViewModel.CompletedCallback = SKCanvasViewCompleted.InvalidateSurface;
            // Each measure invalidation of LayoutRoot repaints SKCanvasViewCompleted through the
            // callback set just above.
            LayoutRoot.MeasureInvalidated += (_, _) => ViewModel.CompletedCallback?.Invoke();
            LayoutRoot.PropertyChanged += (_, e) =>
            {
                // Only these two TouchEffect properties are mirrored into the view model; any
                // other property change is ignored.
                if (e.PropertyName == TouchEffect.AVibrationEnabledProperty.PropertyName)
                    ViewModel.Vibration = TouchEffect.GetVibration(LayoutRoot);
                else if (e.PropertyName == TouchEffect.ADurationPressAnimationProperty.PropertyName)
                    ViewModel.Duration = TouchEffect.GetDurationPressAnimation(LayoutRoot);
            };
            
            // MaxHeight follows the window height minus a platform margin, e.g. a height of 800
            // gives 798 on iOS and 795 elsewhere.
            Window.MeasureInvalidated += (_, _) => MaxHeight = Window.Height - (Device.RuntimePlatform == Device.iOS ? 2 : 5);
            
            // The chained assignment gives the popup and the canvas the same touch setting when
            // the popup opens or closes.
            ToolPopup.Opened += (_, _) => ToolPopup.EnableTouchEvents = SKCanvasViewCanvas.EnableTouchEvents = ViewModel.True;
            ToolPopup.Closed += (_, _) => ToolPopup.EnableTouchEvents = SKCanvasViewCanvas.EnableTouchEvents = ViewModel.False;
            
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
        }
        
        protected override void OnLoaded()
        {
            base.OnLoaded();
            LayoutRoot.LoadSystemGestures();
        }

        private void CanvasView_LayoutChanged(object sender, System.EventArgs e)
        {
            SKCanvasViewCanvas.ForceLayout();
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            foreach (var item in ViewModel.Tools)
            {
              // A container matches when its Value is an AnnotationToolType equal to the tool's
              // Value; tools with no matching container are skipped.
              var container = ContainersTools.FirstOrDefault(container => container.Value is AnnotationToolType type && type == item.Value);

              if (container == null) continue;
              container.IconSource = item.Icon;
              container.BindingContext = item;
            }
            
            // The container showing the first tool's icon is inserted at index 0; First throws if
            // Tools is empty or no container has that icon.
            ContainersTools.Insert(0, ContainersTools.Where(container => container.IconSource == ViewModel.Tools.First().Icon).First());
            HandleActionButtons();
            
            ContainerColor.BindingContext = ViewModel.ColorItem;
            
            // Removing each handler before adding it keeps one subscription when OnAppearing runs
            // more than once.
            SKCanvasViewCanvas.PaintSurface -= SKCanvasViewCanvasOnPaintSurface;
            SKCanvasViewCanvas.PaintSurface += SKCanvasViewCanvasOnPaintSurface;
            SKCanvasViewCanvas.Touch -= SKCanvasViewCanvasOnTouch;
            SKCanvasViewCanvas.Touch += SKCanvasViewCanvasOnTouch;
            
            ViewModel.CanvasHelper.InvalidateCanvas();
        }
        
        private void SKCanvasViewCanvasOnPaintSurface(object sender, SKPaintSurfaceEventArgs e) => ViewModel.OnPaintSurface(e);

        private void SKCanvasViewCanvasOnTouch(object sender, SKTouchEventArgs e)
        {
            ViewModel.OnTouch(e);
            // A touch can change the history, so button visibility is recomputed after the view
            // model has handled it.
            HandleActionButtons();
        }
        
        private void HandleActionButtons()
        {
            SKCanvasViewCanvasUndo.IsVisible = ViewModel.CanUndo; 
            SKCanvasViewCanvasRedo.IsVisible = ViewModel.CanRedo; 
            SKCanvasViewCanvasDelete.IsVisible = ViewModel.CanErase;
        }

        private void ColorSelectionOnClick(object sender, System.EventArgs e) => Popups.Open(AnnotationToolDetails);
    }
}
