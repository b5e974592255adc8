/*
 * Holds the shared state of a plan measurement screen: the plan image, its placement and zoom on
 * the canvas, the selected measure unit and which info panel is visible. After construction the
 * image container is empty. InitPlanSource loads and decodes the plan picture, and
 * OnCanvasBackViewPaintSurface then draws it through TransformationMatrix and records PlanRect and
 * the image-to-canvas ratio. Derived classes supply the drawing layer, the help popup and Reset,
 * and can listen to UnitChanged. The info panel and the unit selector flags are kept apart, so
 * ShowInfos is true only when neither is shown.
 */
using BatMobile.SDK.Utils;
using BatMobile.SDK.Controls.PhotoGallery.Annotation;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using SolbeRia.Annotations.Helpers;
using SolbeRia.Annotations.Tools;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Plan.Mesure
{
    public abstract class PlanMesureViewModelBase : ObservableObject
    {
        /// <summary>
        /// Raised with null event args, and only when CurrentUnit is given a different instance.
        /// </summary>
        public event EventHandler UnitChanged;
        /// <summary>
        /// Area the plan image fills on the canvas before TransformationMatrix is applied, set on
        /// each back-view paint; map it through the matrix to test a screen point against the
        /// zoomed plan.
        /// </summary>
        public SKRect PlanRect { get; set; }
        public SKImageContainer ImageContainer { get; set; }
        public AnnotationSKCanvasViewHelper BackgroundCanvasHelper { get; set; }

        private string _infoMessage;

        private MeasureUnitViewModel _currentUnit;

        private bool _showUnitSelector;

        protected bool _hideInfos;

        private double _pickerHeight;

        protected PlanModel _planModel;
        protected SKBitmap _planImage;
        /// <summary>
        /// Image pixels per untransformed canvas unit: a 3000 px wide image drawn into a 1000 wide
        /// PlanRect gives 3. It is refreshed on each back-view paint.
        /// </summary>
        protected float _planImageCanvasRatio;

        protected SKPaint textPaint = new SKPaint
        {
            Color = SKColors.Red,
            StrokeWidth = 6,
            FakeBoldText = true,
            TextSize = 24
        };

        public bool HideInfos
        {
            get { return _hideInfos; }
            // Hiding the infos forces the unit selector closed, while showing them leaves it as it
            // is. Both notifications are raised because ShowInfos depends on this value.
            set
            {
                _hideInfos = value;
                if (value)
                {
                    ShowUnitSelector = false;
                }
                OnPropertyChanged(nameof(HideInfos));
                OnPropertyChanged(nameof(ShowInfos));
            }
        }

        public bool ShowInfos => !HideInfos && !ShowUnitSelector;

        public bool ShowUnitSelector
        {
            get { return _showUnitSelector; }
            // Opening the selector sets HideInfos to false, and that setter only touches the
            // selector when given true, so the two setters never call each other in a loop.
            set
            {
                _showUnitSelector = value;
                if (value)
                {
                    HideInfos = false;
                }
                OnPropertyChanged(nameof(ShowUnitSelector));
                OnPropertyChanged(nameof(ShowInfos));
            }
        }

        public string InfoMessage
        {
            get { return _infoMessage; }
            set
            {
                _infoMessage = value;
                OnPropertyChanged(nameof(InfoMessage));
            }
        }

        public double PickerHeight
        {
            get { return _pickerHeight; }
            set
            {
                _pickerHeight = value;
                OnPropertyChanged(nameof(PickerHeight));
            }
        }

        public Command SwitchHideInfosCommand { get; private set; }

        public Command OpenUnitSelector { get; private set; }

        public Command<MeasureUnitViewModel> SelectCurrentUnit { get; private set; }

        public MutexAsyncCommand<Rg.Plugins.Popup.Pages.PopupPage> ClosePopupCommand { get; private set; }

        public ObservableCollection<MeasureUnitViewModel> MeasureUnits { get; protected set; }

        public MeasureUnitViewModel CurrentUnit
        {
            get { return _currentUnit; }
            set
            {
                // Assigning the current instance again raises nothing, so UnitChanged listeners
                // run once for each real change.
                if (value != _currentUnit)
                {
                    _currentUnit = value;
                    OnPropertyChanged(nameof(CurrentUnit));
                    UnitChanged?.Invoke(this, null);
                }
            }
        }

        public MutexAsyncCommand ShowHelpPopupCommand { get; protected set; }
        #region Transformation
        /// <summary>
        /// A public field rather than a property, so callers can pass it by ref to
        /// SKMatrix.PostConcat. It starts at identity, which means no zoom and no pan.
        /// </summary>
        public SKMatrix TransformationMatrix = SKMatrix.MakeIdentity();
        #endregion

        public PlanMesureViewModelBase(PlanModel model)
        {
            _planModel = model;
            SwitchHideInfosCommand = new Command(SwitchHideInfos);
            SelectCurrentUnit = new Command<MeasureUnitViewModel>(SetCurrentUnit);
            OpenUnitSelector = new Command(() =>
            {
                ShowUnitSelector = true;
            });
            ClosePopupCommand = new MutexAsyncCommand<Rg.Plugins.Popup.Pages.PopupPage>(ClosePopupAsync);
            ShowHelpPopupCommand = new MutexAsyncCommand(ShowHelpPopup);

            // Starts with an empty container, so the back-view paint draws nothing until
            // InitPlanSource replaces it.
            ImageContainer = new SKImageContainer(null);
        }

        private async Task ClosePopupAsync(Rg.Plugins.Popup.Pages.PopupPage popup)
        {
            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }

        private void SetCurrentUnit(MeasureUnitViewModel unit)
        {
            CurrentUnit = unit;
            ShowUnitSelector = false;
        }

        private void SwitchHideInfos()
        {
            HideInfos = !HideInfos;
        }

        protected bool IsPointOnPlan(SKPoint point)
        {
            return PlanRect.Contains(point);
        }

        /// <summary>
        /// Fetches the plan photo through ResourceBringerService using the model's attachment key
        /// and relative URI. It decodes the photo, wraps it in a new container and asks the
        /// background canvas to redraw, so BackgroundCanvasHelper must be assigned before this is
        /// awaited.
        /// </summary>
        public async Task InitPlanSource()
        {
            _planImage = SKBitmap.Decode((await ResourceBringerService.Instance.BringResourceFileAsync(_planModel.GetAttachmentKey(_planModel.Photo.FileName), _planModel.GetAttachmentWebServiceRelativeURI(_planModel.Photo.FileName), ResourceOutputFormat.IMAGE, BringResourceErrorHandling.ShowsMessages)).ResourcePath);
            ImageContainer = new SKImageContainer(_planImage);

            // This is done to clone plan image after reset/make undo on image container
            if (ImageContainer.Image.ColorType == SKColorType.Gray8)
            {
                _planImage.CopyTo(ImageContainer.Image, SKColorType.Rgba8888); // Other types don't work with PNG images from IOS
            }

            BackgroundCanvasHelper.InvalidateCanvas();
        }

        public void OnCanvasBackViewPaintSurface(SKSurface surface, SKImageInfo info)
        {
            SKCanvas canvas = surface.Canvas;
            // The surface is cleared before the matrix is set so that all of it is wiped. The
            // image is then drawn zoomed and panned by TransformationMatrix.
            canvas.Clear();
            canvas.SetMatrix(TransformationMatrix);

            if (ImageContainer?.Image != null)
            {
                // PlanRect receives the uniform, centred fit of the image inside info.Rect, in
                // canvas coordinates before the matrix is applied.
                PlanRect = BitmapHelper.DrawBitmap(canvas, ImageContainer.Image, info.Rect, BitmapStretch.Uniform,
                BitmapAlignment.Center, BitmapAlignment.Center);
                _planImageCanvasRatio = ((float)ImageContainer.Image.Width) / PlanRect.Width;
            }
        }

        protected abstract Task ShowHelpPopup();
        public abstract void OnCanvasDrawingViewPaintSurface(SKSurface surface, SKImageInfo info);

        public abstract void Reset();
    }
}
