/*
 * Code-behind for a popup page that hosts an image annotation editor built on five SkiaSharp
 * canvas views. The shared constructor creates an AnnotationsViewModel, makes it the binding
 * context, loads the XAML and passes annotation options. Each public constructor then gives the
 * view model its original image, from a file name, a stream or a size. Paint and touch events from
 * the views are forwarded to the view model, or to its CropRotate part for the crop canvas. The
 * page watches the view model to focus or release the text editor, and refreshes its chevron
 * visibility properties on scroll and on resize.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BatMobile.SDK.Effects.TouchTracking;
using SolbeRia.Annotations.Tools;
using SolbeRia.Annotations.Utils;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SKPoint = SkiaSharp.SKPoint;
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms.Internals;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnnotationPopup : PopupPageBase
    {
        /// <summary>
        /// Last size handled by OnSizeAllocated, starting at 0. It lets repeat calls with the same
        /// dimensions be skipped.
        /// </summary>
        double _width;
        double _height;
        /// <summary>
        /// Kept in a field so that LifecycleEffect_Unloaded can remove the same Handler delegate
        /// that InitViewModel subscribed.
        /// </summary>
        WeakEventHandler<PropertyChangedEventArgs> _annotationsViewModelPropertyChangedHandler;
        
        public AnnotationsViewModel ViewModel { get; set; }

        /// <summary>
        /// True once the colors strip has scrolled away from its left edge. Bindings see a new
        /// value only when a change is raised for it from the scroll or resize handlers.
        /// </summary>
        public bool IsGlobalColorsBeginChevronVisible => scrollGlobalColors != null && scrollGlobalColors.ScrollX != 0;
        public bool IsGlobalColorsEndChevronVisible
        {
            get
            {
                if (scrollGlobalColors != null)
                {
                    // Largest reachable ScrollX. For example, content 600 wide in a 400-wide view
                    // gives 200, so the end chevron hides only when ScrollX equals exactly 200.
                    double max = scrollGlobalColors.ContentSize.Width - scrollGlobalColors.Width;
                    return max != scrollGlobalColors.ScrollX;
                }

                return false;
            }
        }

        public bool IsToolsBeginChevronVisible => scrollTools != null && scrollTools.ScrollX != 0;
        public bool IsToolsEndChevronVisible
        {
            get
            {
                if (scrollTools != null)
                {
                    // Same end-of-scroll test as for the colors strip, applied to the tools strip.
                    double max = scrollTools.ContentSize.Width - scrollTools.Width;
                    return max != scrollTools.ScrollX;
                }

                return false;
            }
        }

        /// <summary>
        /// Order matters here. InitViewModel runs before InitializeComponent, so the canvas fields
        /// are still unset at that point and are reached later through lambdas. The item templates
        /// can be set only after InitializeComponent has created toolsLayout and
        /// globalCommandsLayout.
        /// </summary>
        AnnotationPopup(UpdateEnclosuresInfos enclosuresInfos, Point? cropCenterpoint = null)
        {
            InitViewModel(enclosuresInfos);
            BindingContext = ViewModel;

            InitializeComponent();
            BindableLayout.SetItemTemplate(toolsLayout, new DataTemplate(LoadToolTemplate));
            BindableLayout.SetItemTemplate(globalCommandsLayout, new DataTemplate(LoadActionButtonTemplate));

            // Stays null when no center is given, which leaves CropModeCenter null.
            SKPoint? cropCenterPoint = null;
            if (cropCenterpoint.HasValue)
            {
                cropCenterPoint = cropCenterpoint.Value.ToSKPoint();
            }
            
            var annotationOptions = new AnnotationOptions(true, true, true, true)
            {
                Density = DensityHelper.DensityAsFloat,
                CropModeCenter = cropCenterPoint
            };
            // Options are set after InitializeComponent, but before any public constructor body
            // loads the image.
            ViewModel.SetAnnotationOptions(annotationOptions);
        }

        /// <summary>
        /// The crop center is passed to the shared constructor, and InitOriginalImage runs only
        /// after that constructor has finished.
        /// </summary>
        public AnnotationPopup(UpdateEnclosuresInfos infos, string filename, Point? cropCenteredPosition = null) : this(infos, cropCenteredPosition)
        {
            ViewModel.InitOriginalImage(filename);
        }

        /// <summary>
        /// No crop center is passed on this path, so CropModeCenter is null.
        /// </summary>
        public AnnotationPopup(UpdateEnclosuresInfos infos, Stream source) : this(infos)
        {
            ViewModel.InitOriginalImage(source);
        }

        public AnnotationPopup(UpdateEnclosuresInfos infos, SKSizeI size) : this(infos)
        {
            ViewModel.InitOriginalImage(size);
        }

        void InitViewModel(UpdateEnclosuresInfos enclosuresInfos)
        {
            // Each helper gets a lambda, not the canvas itself. The field is read only when the
            // helper needs it, after the XAML has assigned it.
            AnnotationSKCanvasViewHelper skCanvasViewHelperForeground = new AnnotationSKCanvasViewHelper(() => canvasCompletedPaths);
            AnnotationSKCanvasViewHelper skCanvasViewHelperProgress = new AnnotationSKCanvasViewHelper(() => canvasProgressPaths);
            AnnotationSKCanvasViewHelper skCanvasViewHelperMask = new AnnotationSKCanvasViewHelper(() => canvasMask);
            AnnotationSKCanvasViewHelper skCanvasViewHelperBackground = new AnnotationSKCanvasViewHelper(() => canvasBackView);
            AnnotationSKCanvasViewHelper skCanvasViewHelperCrop = new AnnotationSKCanvasViewHelper(() => canvasCropView);

            ViewModel = new AnnotationsViewModel(enclosuresInfos, skCanvasViewHelperProgress, skCanvasViewHelperForeground, skCanvasViewHelperBackground, skCanvasViewHelperCrop, skCanvasViewHelperMask);
            
            _annotationsViewModelPropertyChangedHandler = new WeakEventHandler<PropertyChangedEventArgs>(ViewModel_PropertyChanged);
            ViewModel.PropertyChanged += _annotationsViewModelPropertyChangedHandler.Handler;
        }

        /// <summary>
        /// Reacts only to CurrentTextVisible and ignores every other property name.
        /// </summary>
        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ViewModel.CurrentTextVisible):
                    // Focus follows visibility, so the editor is focused when text input appears
                    // and unfocused when it hides.
                    if(ViewModel.CurrentTextVisible)
                    {
                        editor.Focus();
                    }
                    else
                    {
                        editor.Unfocus();
                    }
                    break;
            }
        }

        /// <summary>
        /// Each canvas forwards its surface and image info to the view model. The crop canvas goes
        /// to CropRotate instead.
        /// </summary>
        void CanvasBackView_PaintSurface(object sender, SKPaintSurfaceEventArgs e) => ViewModel.OnCanvasBackViewPaintSurface(e.Surface, e.Info);
        void CanvasCompletedPaths_PaintSurface(object sender, SKPaintSurfaceEventArgs e) => ViewModel.OnCanvasCompletedPathsPaintSurface(e.Surface, e.Info);
        void CanvasProgressPaths_PaintSurface(object sender, SKPaintSurfaceEventArgs e) => ViewModel.OnCanvasProgressPathsPaintSurface(e.Surface, e.Info);
        void CanvasCropView_PaintSurface(object sender, SKPaintSurfaceEventArgs e) => ViewModel.CropRotate.OnCanvasCropViewPaintSurface(e.Surface, e.Info);
        void CanvasMask_PaintSurface(object sender, SKPaintSurfaceEventArgs e) => ViewModel.OnCanvasMaskPaintSurface(e.Surface, e.Info);

        void ScrollGlobalColors_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Both chevron states can change with any scroll, so both are raised.
            OnPropertyChanged(nameof(IsGlobalColorsBeginChevronVisible));
            OnPropertyChanged(nameof(IsGlobalColorsEndChevronVisible));
        }

        void ScrollTools_Scrolled(object sender, ScrolledEventArgs e)
        {
            OnPropertyChanged(nameof(IsToolsBeginChevronVisible));
            OnPropertyChanged(nameof(IsToolsEndChevronVisible));
        }

        /// <summary>
        /// Touches on the main surface go to the view model's drawing logic, keyed by the touch Id
        /// so that several fingers can be told apart.
        /// </summary>
        void OnTouchActionMain(object sender, TouchActionEventArgs e)
        {
            TouchType touchType = GetTouchType(e.Type);
            if (touchType != TouchType.None)
            {
                ViewModel.ManageTouch(e.Id, touchType, e.Location.ToSKPoint());
            }
        }

        /// <summary>
        /// Touches on the crop layer go only to CropRotate.
        /// </summary>
        void OnTouchActionCrop(object sender, TouchActionEventArgs e)
        {
            TouchType touchType = GetTouchType(e.Type);
            if (touchType != TouchType.None)
            {
                ViewModel.CropRotate.ManageTouch(e.Id, touchType, e.Location.ToSKPoint());
            }
        }

        /// <summary>
        /// Maps Pressed to Started, Moved to Progress and Released to Complete. Entered, Exited and
        /// Cancelled give None, which the callers drop, so a cancelled touch sends no Complete.
        /// </summary>
        TouchType GetTouchType(TouchActionType touchType)
        {
            switch (touchType)
            {
                case TouchActionType.Pressed:
                    return TouchType.Started;
                case TouchActionType.Moved:
                    return TouchType.Progress;
                case TouchActionType.Released:
                    return TouchType.Complete;
                case TouchActionType.Entered:
                case TouchActionType.Exited:
                case TouchActionType.Cancelled:
                    break;
            }

            return TouchType.None;
        }

        void LifecycleEffect_Unloaded(object sender, EventArgs e)
        {
            // Removes the handler subscribed in InitViewModel, so later view model changes no
            // longer reach this page.
            ViewModel.PropertyChanged -= _annotationsViewModelPropertyChangedHandler.Handler;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Equals on the boxed doubles compares their values. An unchanged size returns before
            // even the base method runs.
            if (Equals(_width, width) && Equals(_height, height))
                return;

            base.OnSizeAllocated(width, height);

            _width = width;
            _height = height;
            
            // The frame width is capped at 400 with a 20 margin, so width 360 gives 340 and width
            // 500 gives 400. The height is capped at 150 or at mainAbsolute's current height,
            // whichever is smaller.
            parametersFrame.WidthRequest = Math.Min(400, _width - 20);
            parametersFrame.HeightRequest = Math.Min(150, mainAbsolute.Height);

            // A new width can change both scroll extents, so all four chevron states are raised.
            OnPropertyChanged(nameof(IsGlobalColorsBeginChevronVisible));
            OnPropertyChanged(nameof(IsGlobalColorsEndChevronVisible));
            OnPropertyChanged(nameof(IsToolsBeginChevronVisible));
            OnPropertyChanged(nameof(IsToolsEndChevronVisible));
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button does not
        /// close the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
