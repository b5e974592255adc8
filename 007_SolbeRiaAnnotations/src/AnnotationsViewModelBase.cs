/*
 * Drives an image annotation screen built on SkiaSharp. It loads a source bitmap and turns raw
 * touch events into pencil strokes, shapes, text boxes, erasures, selections and pan/zoom
 * gestures, then flattens everything into a JPEG. The background canvas paint fits the image into
 * the canvas, records that rect as the drawing rect and rescales existing annotations to it. It
 * then invalidates the progress, completed, crop and mask canvases, which all read that rect.
 * In-progress strokes stay in screen pixels until released and then join _completedPaths, while
 * each creation, deletion, move or image change is pushed onto HistoryHelper so Undo can roll it
 * back. Pencil strokes are batched by a timer and merged into one annotation on the UI context,
 * and style, crop/rotate and timestamp work is delegated to child view models that receive this
 * instance.
 */
using SolbeRia.Annotations.CropRotate;
using SolbeRia.Annotations.Helpers;
using SolbeRia.Annotations.History;
using SolbeRia.Annotations.Style;
using SolbeRia.Annotations.Tools;
using SolbeRia.Annotations.Utils;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using SolbeRia.Annotations.Horodatage;
using SolbeRia.Annotations.Wording;
using System.IO;

namespace SolbeRia.Annotations
{
    /// <summary>
    /// Base viewmodel supporting Vm for the Page.
    /// </summary>
    public class AnnotationsViewModelBase : NotificationObject
    {
        #region Fields

        private bool _isLoading;
        /// <summary>
        /// Captured from the constructing thread. The pencil timer callback runs on a thread-pool
        /// thread and posts the merge back through this context, so the view model is expected to
        /// be built on the UI thread.
        /// </summary>
        private SynchronizationContext _mainContext;
        /// <summary>
        /// One-shot flag, set by Rotate and Undo through NoUpdateNeeded. It makes the next
        /// background paint skip rescaling annotations to the new drawing rect, and
        /// UpdateFromUpdateTags clears it.
        /// </summary>
        private bool _noUpdateNeeded;
        /// <summary>
        /// One-shot flag that makes the next background paint rescale annotations from the crop
        /// rect returned by CropRotate instead of from the previous drawing rect. It takes priority
        /// over _noUpdateNeeded.
        /// </summary>
        private bool _needUpdateAfterCrop;
        /// <summary>
        /// Created stopped in InitTools. It starts with a 500 ms period when the last pencil touch
        /// is released, and DrawCurrentPencilPaths or a new pencil press stops it again.
        /// </summary>
        private Timer _drawingTimer;
        /// <summary>
        /// Time of the last pencil release that started the timer. DrawingTimerElapsed merges the
        /// batch only once more than 700 ms have passed since it.
        /// </summary>
        private DateTime _startingTime;
        /// <summary>
        /// Kept as fields so ChangeBold, ChangeItalic and ChangeUnderline can refresh the activated
        /// state of their own button after toggling.
        /// </summary>
        private AnnotationActivableActionViewModel _boldActionViewModel;
        private AnnotationActivableActionViewModel _italicActionViewModel;
        private AnnotationActivableActionViewModel _underlinedActionViewModel;
        /// <summary>
        /// Not assigned in this class. ComputeFinalData only reads it, together with
        /// isRotatedInCropMode and rotationAngle, to set the crop and rotate change flags in the
        /// result.
        /// </summary>
        internal bool isCropped;
        internal bool isRotatedInCropMode;
        /// <summary>
        /// Accumulated quarter turns from Rotate in degrees. The modulo keeps it at 0, 90, 180 or
        /// 270, and any non-zero value marks the output as rotated.
        /// </summary>
        internal float rotationAngle;
        /// <summary>
        /// Incremented on each container creation, so every annotation created by this instance
        /// gets a distinct id. History entries and the matrix overrides in
        /// DrawCompletedPathOnCanvas look annotations up by this id.
        /// </summary>
        protected int _nextPathId;
        /// <summary>
        /// Source bitmap being edited. Rotate replaces it with the rotated bitmap, and Undo
        /// replaces it with the restored image and disposes the bitmap it replaces.
        /// </summary>
        private SKBitmap _originalImage;
        /// <summary>
        /// Rect, in canvas pixels before the global matrix, where the image was last fitted by the
        /// background paint. Annotations, the mask and the timestamp are laid out against it.
        /// </summary>
        private SKRect _drawingRect;
        /// <summary>
        /// Full size of the background canvas at its last paint. Rotate uses it to compute the fit
        /// scales before and after a quarter turn.
        /// </summary>
        private SKRect _canvasRect;
        private bool _isGlobalMatrixNotIdentity;
        private bool _currentTextVisible;
        /// <summary>
        /// Text snapshot taken when the editor opens, which CancelCurrentText restores. An empty
        /// snapshot means the box had no text, so cancelling undoes instead.
        /// </summary>
        private string _currentTextBeforeModification;
        private bool _saveIfNoChanges;
        /// <summary>
        /// Set when a text box is selected only so it can be edited while SelectLastDrawnShape is
        /// off. Validating or cancelling the edit then deselects it and clears the flag.
        /// </summary>
        private bool _shouldUnselectForm;

        /// <summary>
        /// Field for <see cref="CurrentTool"/>.
        /// </summary>
        private AnnotationToolType _currentTool = AnnotationToolType.Pencil;

        /// <summary>
        /// Stack of drawn paths.
        /// </summary>
        protected readonly Dictionary<long, SKPathContainer> _inProgressPaths = new Dictionary<long, SKPathContainer>();

        /// <summary>
        /// Ids of touches manipulating an annotation.
        /// </summary>
        protected readonly HashSet<long> _inManipulationPathIds = new HashSet<long>();

        /// <summary>
        /// Pencil path used to load file and draw path.
        /// </summary>
        protected readonly List<SKPathContainer> _inCreationPencilPaths = new List<SKPathContainer>();

        /// <summary>
        /// Touch points currently tracked.
        /// </summary>
        protected readonly Dictionary<long, TouchManipulationInfo> _touchPoints = new Dictionary<long, TouchManipulationInfo>();

        /// <summary>
        /// Stack of completed paths.
        /// </summary>
        protected List<SKPathContainer> _completedPaths = new List<SKPathContainer>();

        /// <summary>
        /// Determines if the app will allow crop or rotate.
        /// </summary>
        private bool _canCrop = true;
        private bool _canRotate = true;
        private bool _canHorodatage = true;
        private bool _canAnnotate = true;
        private bool _selectLastDrawnShape = true;
        /// <summary>
        /// Standard .NET date/time format string; "g" is the current culture's short date plus
        /// short time pattern.
        /// </summary>
        private string _horodatageFormat = "g";
        #endregion

        #region Viewmodel Properties

        /// <summary>
        /// Gets setter for image container.
        /// </summary>
        public SKImageContainer ImageContainer { get; set; }

        /// <summary>
        /// Indicates if content is currentTextVisible to be zoomed according to global zooming matrix.
        /// </summary>
        public virtual bool IsGlobalMatrixNotIdentity
        {
            get
            {
                return _isGlobalMatrixNotIdentity;
            }
            set
            {
                _isGlobalMatrixNotIdentity = value;
                OnPropertyChanged(nameof(IsGlobalMatrixNotIdentity));
                // Both secondary-visibility properties depend on this flag, so they are
                // re-announced. The recenter command is only executable while the matrix is not
                // identity, so it is re-evaluated too.
                OnPropertyChanged(nameof(SecondaryActionsVisible));
                OnPropertyChanged(nameof(SecondaryActionsBarVisible));
                ResetGlobalMatrixCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the text of the selected text annotation.
        /// </summary>
        public string CurrentText
        {
            get
            {
                // Returns an empty string, never null, when nothing is selected or the selection
                // is not a text annotation.
                return (SelectedPath as TextSKPathContainer)?.Text ?? string.Empty;
            }
            set
            {
                // Writes only to a selected text annotation whose text actually differs, so a
                // binding that repeats the same value causes no redraw. No property change is
                // raised here, and history is confirmed only in ValidateCurrentText.
                if (SelectedPath is TextSKPathContainer textSKPathContainer && textSKPathContainer.Text != value)
                {
                    textSKPathContainer.Text = value;
                    CompletedCanvasHelper.InvalidateCanvas();
                }
            }
        }

        /// <summary>
        /// Indicates if the current text is visible or not to allow text modification/edition.
        /// </summary>
        public virtual bool CurrentTextVisible
        {
            get
            {
                return _currentTextVisible;
            }
            set
            {
                // The snapshot is taken only on the false-to-true transition, so setting true
                // again while the editor is open keeps the original text for CancelCurrentText.
                if (value && !_currentTextVisible)
                {
                    _currentTextBeforeModification = CurrentText;
                }
                _currentTextVisible = value;
                OnPropertyChanged(nameof(CurrentTextVisible));
            }
        }

        /// <summary>
        /// Gets the current significant value to indicates if the app will allow crop or not.
        /// </summary>
        public bool CanCrop
        {
            get
            {
                return _canCrop;
            }
            set
            {
                _canCrop = value;
                OnPropertyChanged(nameof(CanCrop));
                // Crop and rotation share the combined mode command, so it is re-evaluated from
                // both CanCrop and CanRotate.
                CropRotate?.ActivateCropCommand.ChangeCanExecute();
                CropRotate?.ToggleCropRotateModeCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets the current significant value to indicates if the app will allow rotate or not.
        /// </summary>
        public bool CanRotate
        {
            get
            {
                return _canRotate;
            }
            set
            {
                _canRotate = value;
                OnPropertyChanged(nameof(CanRotate));
                CropRotate?.RotateCommand?.ChangeCanExecute();
                CropRotate?.ToggleCropRotateModeCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets if the app will allow horodatage or not.
        /// </summary>
        public bool CanHorodatage
        {
            get
            {
                return _canHorodatage;
            }
            set
            {
                _canHorodatage = value;
                OnPropertyChanged(nameof(CanHorodatage));
                Horodatage?.ActivateHorodatageCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets if the app will allow annotations or not.
        /// </summary>
        public bool CanAnnotate
        {
            get
            {
                return _canAnnotate;
            }
            set
            {
                _canAnnotate = value;
                // Only stored and announced here. ManageTouch checks it before creating any new
                // shape or text box, while selecting and manipulating existing annotations still
                // works when it is false.
                OnPropertyChanged(nameof(CanAnnotate));
            }
        }

        /// <summary>
        /// Gets or sets if the app will save modification even if there are no changes detected.
        /// </summary>
        public bool SaveIfNoChanges
        {
            get
            {
                return _saveIfNoChanges;
            }
            set
            {
                _saveIfNoChanges = value;
                OnPropertyChanged(nameof(SaveIfNoChanges));
                // CanValidate lets validation pass with no history when this is on, so the
                // validate command is re-evaluated.
                ValidateCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets if the following created shapes are to be selected directly after creation.
        /// </summary>
        public bool SelectLastDrawnShape
        {
            get
            {
                return _selectLastDrawnShape;
            }
            set
            {
                // Read when a shape or pencil batch is finished. Text boxes are selected
                // regardless, and they are marked to be deselected after editing when this is
                // false.
                _selectLastDrawnShape = value;
                OnPropertyChanged(nameof(SelectLastDrawnShape));
            }
        }

        /// <summary>
        /// Gets or sets the format for datetime support. Check https://msdn.microsoft.com/en-us/library/97x6twsz(v=vs.110).aspx#StandardFormatStrings."/>
        /// The default value is g, which represents date and short time: M/dd/yyyy HH:mmz
        /// </summary>
        public string HorodatageFormat
        {
            get
            {
                return _horodatageFormat;
            }
            set
            {
                _horodatageFormat = value;
                OnPropertyChanged(nameof(HorodatageFormat));
            }
        }

        /// <summary>
        /// Gets or sets if the app is loading.
        /// </summary>
        public virtual bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                // Loading blocks cancel, validate and undo through their can-execute predicates,
                // so all three are re-evaluated. ComputeFinalData sets this around drawing and
                // encoding.
                CancelCommand?.ChangeCanExecute();
                ValidateCommand?.ChangeCanExecute();
                UndoCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the current selected tool.
        /// </summary>
        public AnnotationToolType CurrentTool
        {
            get
            {
                return _currentTool;
            }
            set
            {
                _currentTool = value;
                // Secondary visibility and the style parameter commands depend on the tool, so
                // they are re-announced. Setting the property does not reset the board;
                // SelectDrawTool does that.
                OnPropertyChanged(nameof(CurrentTool));
                OnPropertyChanged(nameof(SecondaryActionsVisible));
                OnPropertyChanged(nameof(SecondaryActionsBarVisible));
                Style?.ToggleParametersCommand?.ChangeCanExecute();
                Style?.SelectInternalColorCommand?.ChangeCanExecute();
                Style?.SelectExternalColorCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the stack of history for all annotations.
        /// </summary>
        public HistoryHelper History { get; set; }

        /// <summary>
        /// Gets or sets Viewmodel supporting Vm for the styling.
        /// </summary>
        public StyleParametersViewModel Style { get; set; }

        /// <summary>
        /// Gets or sets Viewmodel supporting Vm for the Crop/rotate.
        /// </summary>
        public CropRotateViewModel CropRotate { get; set; }

        /// <summary>
        ///  Gets or sets Viewmodel supporting Vm for the Horodatage feature.
        /// </summary>
        public HorodatageViewModel Horodatage { get; set; }

        /// <summary>
        /// Gets or sets the helper for progress canvas.
        /// </summary>
        public AnnotationsSkiaCanvasHelper ProgressCanvasHelper { get; set; }

        /// <summary>
        /// Gets or sets the helper for completed canvas.
        /// </summary>
        public AnnotationsSkiaCanvasHelper CompletedCanvasHelper { get; set; }

        /// <summary>
        /// Gets or sets the helper for background canvas.
        /// </summary>
        public AnnotationsSkiaCanvasHelper BackgroundCanvasHelper { get; set; }

        /// <summary>
        /// Gets or sets the helper for mask canvas.
        /// </summary>
        public AnnotationsSkiaCanvasHelper MaskCanvasHelper { get; set; }

        /// <summary>
        /// Gets the current selected Path if there is at least one, null otherwise.
        /// </summary>
        public SKPathContainer SelectedPath => _completedPaths.FirstOrDefault((p) => p?.IsSelected ?? false);

        /// <summary>
        /// Gets a list of dings to draw known shapes.
        /// </summary>
        public List<AnnotationToolViewModel> DrawTools { get; set; }

        /// <summary>
        /// Gets the list of global movements tools.
        /// </summary>
        public List<AnnotationActionViewModel> MovementTools { get; set; }

        /// <summary>
        /// Gets the list of global commands.
        /// </summary>
        public List<AnnotationActionViewModel> GlobalCommands { get; set; }

        /// <summary>
        /// Gets the actions panel model.
        /// </summary>
        public List<AnnotationToolViewModel> GlobalActions { get; set; }

        /// <summary>
        /// Gets the actions for selected annotation.
        /// </summary>
        public List<AnnotationActionViewModel> ContextualActions { get; set; }

        /// <summary>
        /// Gets the actions for selected annotation text.
        /// </summary>
        public List<AnnotationActionViewModel> ContextualTextActions { get; set; }

        /// <summary>
        /// Gets the rotate action.
        /// </summary>
        public AnnotationActionViewModel RotateAction => new AnnotationToolViewModel(
                                                                AnnotationToolType.Rotate,
                                                                RotateCommand,
                                                                Wording.Annotations.rotate);

        /// <summary>
        /// Gets the secondary actions for selected annotation.
        /// </summary>
        public List<AnnotationActionViewModel> SecondaryActions { get; set; }

        /// <summary>
        /// Gets a bool value indicating whether secondary actions are to be displayed or not.
        /// </summary>
        public bool SecondaryActionsVisible => IsGlobalMatrixNotIdentity || CanSecondaryButton();

        /// <summary>
        /// Gets a bool value indicating whether secondary actions bar are to be displayed or not.
        /// </summary>
        public bool SecondaryActionsBarVisible => (SecondaryActionsVisible || Style.ToggleParametersCommand.CanExecute(null)) && !CropRotate.IsCropRotateModeActivated;
        #endregion

        #region Commands
        /// <summary>
        /// Created in InitCommands before InitTools, which hands them to the toolbar and contextual
        /// action view models.
        /// </summary>
        public MutexCommand UndoCommand { get; set; }
        public MutexAsyncCommand ValidateCommand { get; set; }
        public MutexAsyncCommand CancelCommand { get; set; }
        public MutexCommand<AnnotationToolType> SelectDrawToolCommand { get; set; }
        public MutexCommand ValidateCurrentTextCommand { get; set; }
        public MutexCommand CancelCurrentTextCommand { get; set; }
        public MutexCommand ResetGlobalMatrixCommand { get; set; }
        public MutexCommand DeleteSelectedAnnotationCommand { get; set; }
        public MutexCommand RotateSelectedAnnotationCommand { get; set; }
        public MutexCommand ChangeTextAlignCommand { get; set; }
        public MutexCommand ChangeBoldCommand { get; set; }
        public MutexCommand ChangeItalicCommand { get; set; }
        public MutexCommand ChangeUnderlineCommand { get; set; }
        public MutexCommand RotateCommand { get; set; }
        #endregion

        /// <summary>
        /// Construction order matters: the context is captured first, History exists before the
        /// child view models that receive this instance, and commands exist before InitTools wraps
        /// them. The two factory methods are virtual and run from this base constructor, so an
        /// override executes before any derived constructor body. cropHelper is not null-checked
        /// here; it is passed straight to the crop/rotate factory.
        /// </summary>
        public AnnotationsViewModelBase(
            AnnotationsSkiaCanvasHelper progressHelper,
            AnnotationsSkiaCanvasHelper completedHelper,
            AnnotationsSkiaCanvasHelper backgroundHelper,
            AnnotationsSkiaCanvasHelper cropHelper,
            AnnotationsSkiaCanvasHelper maskHelper)
        {
            _mainContext = SynchronizationContext.Current;
            ProgressCanvasHelper = progressHelper ?? throw new ArgumentNullException();
            CompletedCanvasHelper = completedHelper ?? throw new ArgumentNullException();
            BackgroundCanvasHelper = backgroundHelper ?? throw new ArgumentNullException();
            MaskCanvasHelper = maskHelper ?? throw new ArgumentNullException();

            History = new HistoryHelper();

            Style = CreateStyleViewModel();
            CropRotate = CreateCropRotateViewModel(cropHelper);

            Horodatage = new HorodatageViewModel(this);

            // Starts with an empty container, so ImageContainer is never null before an image is
            // loaded.
            ImageContainer = new SKImageContainer(null);

            InitCommands();
            InitTools();
        }

        #region Helpers

        /// <summary>
        /// Updates the current pencil color according to currently selected tool.
        /// </summary>
        public void StyleCurrentColorChanged(
            SKColor? internalNewColor = null,
            SKColor? externalNewColor = null,
            SKColor? globalNewColor = null,
            SKColor? textBackgroundNewColor = null)
        {
            // Only the selected annotation is restyled. The nullable arguments say which color
            // slots changed, and a slot is applied only if the new value differs from the path's
            // current one. The value actually written comes from the style view model's current
            // color for the path's tool, not from the argument.
            SKPathContainer pathToModify = SelectedPath;

            if (pathToModify != null)
            {
                bool colorChanged = false;
                // In two-color mode fill and outline are independent. Otherwise a single global
                // color goes to the fill of tools whose default shape is solid and to the outline
                // of all others.
                if (Style.DoubleColorsEnabled)
                {
                    if (internalNewColor.HasValue && pathToModify.InternalColor != internalNewColor.Value)
                    {
                        pathToModify.InternalColor = Style.GetCurrentInternalColor(true, pathToModify.Tool);
                        colorChanged = true;
                    }
                    if (externalNewColor.HasValue && pathToModify.ExternalColor != externalNewColor.Value)
                    {
                        pathToModify.ExternalColor = Style.GetCurrentExternalColor(true, pathToModify.Tool);
                        colorChanged = true;
                    }
                }
                else if (globalNewColor != null)
                {
                    if (pathToModify.Tool.IsDefaultShapeSolid())
                    {
                        if (pathToModify.InternalColor != globalNewColor.Value)
                        {
                            pathToModify.InternalColor = Style.GetCurrentInternalColor(true, pathToModify.Tool);
                            colorChanged = true;
                        }
                    }
                    else
                    {
                        if (pathToModify.ExternalColor != globalNewColor.Value)
                        {
                            pathToModify.ExternalColor = Style.GetCurrentExternalColor(true, pathToModify.Tool);
                            colorChanged = true;
                        }
                    }
                }

                // The text background is handled in every mode, but only for text annotations.
                if (textBackgroundNewColor.HasValue && pathToModify is TextSKPathContainer textSKPathContainer && textSKPathContainer.BackgroundColor != textBackgroundNewColor.Value)
                {
                    textSKPathContainer.BackgroundColor = textBackgroundNewColor.Value;
                    colorChanged = true;
                }

                // Redraws once, and only if some slot really changed.
                if (colorChanged)
                {
                    CompletedCanvasHelper.InvalidateCanvas();
                }
            }
        }

        /// <summary>
        /// Updates the current stroke size when changed from parameters slider.
        /// </summary>
        public void StyleCurrentSizeChanged()
        {
            SKPathContainer pathToModify = SelectedPath;
            // The style's size is looked up for the path's own tool. On change, the shape geometry
            // is rebuilt with the new stroke and text boxes re-measure their rect.
            if (pathToModify != null && pathToModify.StrokeSize != Style.GetCurrentSizeForTool(pathToModify.Tool))
            {
                pathToModify.StrokeSize = Style.GetCurrentSizeForTool(pathToModify.Tool);
                pathToModify.ConvertShapeAnnot(null, false);
                if (pathToModify is TextSKPathContainer textSKPathContainer)
                {
                    textSKPathContainer.UpdateTextRect();
                }
                CompletedCanvasHelper.InvalidateCanvas();
            }
        }

        /// <summary>
        /// Updates the opacity when changed from parameters slider.
        /// </summary>
        public void StyleCurrentOpacityChanged(double newOpacity)
        {
            SKPathContainer pathToModify = SelectedPath;
            // Opacity arrives as a double and is truncated to a byte before comparing, so 127.9
            // and 127 count as the same value and cause no redraw.
            if (pathToModify != null && pathToModify.Alpha != (byte)newOpacity)
            {
                pathToModify.Alpha = (byte)newOpacity;
                CompletedCanvasHelper.InvalidateCanvas();
            }
        }

        #endregion

        #region Init

        /// <summary>
        /// Shared tail of every InitOriginalImage overload. It wraps the bitmap in a new image
        /// container, hands crop/rotate the same bitmap, converts grayscale sources and triggers
        /// the background paint that computes the drawing rect.
        /// </summary>
        private void FinishInitOriginalImage()
        {
            ImageContainer = new SKImageContainer(_originalImage);
            CropRotate.InitOriginalImage(_originalImage);
            // A Gray8 bitmap has a single channel, so the original is copied into the container's
            // image with the RGBA8888 color type before anything is drawn onto it.
            if (ImageContainer.Image.ColorType == SKColorType.Gray8)
            {
                _originalImage.CopyTo(ImageContainer.Image, SKColorType.Rgba8888);
            }
            BackgroundCanvasHelper.InvalidateCanvas();
        }

        /// <summary>
        /// Initializes commands.
        /// </summary>
        private void InitCommands()
        {
            // Validate and undo are guarded by loading state and history. Delete, rotate and the
            // text-formatting commands need a selection, and the text ones also need it to be a
            // text annotation. That is why ChangeCanExecuteSecondaryActions re-queries them on
            // each selection change.
            ValidateCommand = new MutexAsyncCommand(ValidationAsync, CanValidate);
            CancelCommand = new MutexAsyncCommand(Cancel, () => !IsLoading);
            UndoCommand = new MutexCommand(Undo, CanUndo);
            SelectDrawToolCommand = new MutexCommand<AnnotationToolType>(SelectDrawTool);
            // Recenter is disabled in crop/rotate mode even while zoomed.
            ResetGlobalMatrixCommand = new MutexCommand(ResetGlobalMatrix, () => IsGlobalMatrixNotIdentity && !CropRotate.IsCropRotateModeActivated);
            DeleteSelectedAnnotationCommand = new MutexCommand(DeleteSelectedAnnotation, CanSecondaryButton);
            RotateSelectedAnnotationCommand = new MutexCommand(RotateSelectedAnnotation, CanSecondaryButton);
            ChangeTextAlignCommand = new MutexCommand(ChangeTextAlign, () => CanSecondaryButton() && SelectedPath is TextSKPathContainer);
            ChangeBoldCommand = new MutexCommand(ChangeBold, () => CanSecondaryButton() && SelectedPath is TextSKPathContainer);
            ChangeItalicCommand = new MutexCommand(ChangeItalic, () => CanSecondaryButton() && SelectedPath is TextSKPathContainer);
            ChangeUnderlineCommand = new MutexCommand(ChangeUnderline, () => CanSecondaryButton() && SelectedPath is TextSKPathContainer);
            RotateCommand = new MutexCommand(Rotate);
            ValidateCurrentTextCommand = new MutexCommand(ValidateCurrentText);
            CancelCurrentTextCommand = new MutexCommand(CancelCurrentText);
        }

        /// <summary>
        /// Initializes tools.
        /// </summary>
        private void InitTools()
        {
            // A due time of Infinite keeps the timer stopped until a pencil release calls
            // Change(0, 500).
            _drawingTimer = new Timer(DrawingTimerElapsed, null, Timeout.Infinite, 500);

            // One tool view model per enum value that is not an action tool, each bound to
            // SelectDrawToolCommand with its own value.
            DrawTools = Enum.GetValues(typeof(AnnotationToolType)).Cast<AnnotationToolType>().Where(a => !a.IsActionTool()).Select(t => new AnnotationToolViewModel(t, SelectDrawToolCommand)).ToList();
            // CurrentTool already equals this value, so SelectDrawTool skips the reset and only
            // marks the matching tool as selected.
            SelectDrawTool(CurrentTool);
            // The hand tool appears both among the draw tools and in MovementTools, next to
            // recenter.
            AnnotationToolViewModel handTool = DrawTools.FirstOrDefault(t => t.Value == AnnotationToolType.Hand);

            MovementTools = new List<AnnotationActionViewModel>
            {
                new AnnotationActionViewModel(
                    Wording.Annotations.recenter,
                    '\uF78C'.ToString(),
                    ResetGlobalMatrixCommand, false),
                handTool
            };

            GlobalCommands = new List<AnnotationActionViewModel>
            {
                new AnnotationActionViewModel(
                    Wording.Annotations.undo,
                    '\uF0E2'.ToString(),
                    UndoCommand, false),
                new AnnotationActionViewModel(
                    Wording.Annotations.cancel,
                    '\uF00D'.ToString(),
                    CancelCommand, false),
                new AnnotationActionViewModel(
                    Wording.Annotations.validate,
                    '\uF00C'.ToString(),
                    ValidateCommand, false),
            };

            // The crop and timestamp entries reuse the child view models' own commands, so their
            // enabled state follows CanCrop, CanRotate and CanHorodatage.
            GlobalActions = new List<AnnotationToolViewModel>
            {
                new AnnotationToolViewModel(AnnotationToolType.CropRotate, CropRotate.ToggleCropRotateModeCommand, Wording.Annotations.crop),
                new AnnotationToolViewModel(AnnotationToolType.Horodatage, Horodatage.ActivateHorodatageCommand, Wording.Annotations.date),
            };

            _boldActionViewModel = new AnnotationActivableActionViewModel(Wording.Annotations.bold, Wording.Annotations.boldIcon, ChangeBoldCommand, IsSelectedPathBold, true);
            _italicActionViewModel = new AnnotationActivableActionViewModel(Wording.Annotations.italic, '\uF033'.ToString(), ChangeItalicCommand, IsSelectedPathItalic, false);
            // The underline button's glyph is the first character of its localized label.
            _underlinedActionViewModel = new AnnotationActivableActionViewModel(Wording.Annotations.underlined, Wording.Annotations.underlined[0].ToString(), ChangeUnderlineCommand, IsSelectedPathUnderlined, false);

            ContextualActions = new List<AnnotationActionViewModel>
            {
                new AnnotationActionViewModel(Wording.Annotations.delete, '\uF2ED'.ToString(), DeleteSelectedAnnotationCommand, false),
                new AnnotationActionViewModel(Wording.Annotations.rotateSelection, '\uF01E'.ToString(), RotateSelectedAnnotationCommand, false)
            };

            ContextualTextActions = new List<AnnotationActionViewModel>
            {
                new AnnotationMultipleActionsViewModel(Wording.Annotations.align, ChangeTextAlignCommand, FindTextAlignIcon),
                _boldActionViewModel,
                _italicActionViewModel,
                _underlinedActionViewModel
            };

            // Gathers recenter with all contextual and text actions.
            // ChangeCanExecuteSecondaryActions walks this list to refresh icons and activated
            // states.
            SecondaryActions = new List<AnnotationActionViewModel>
                {
                    new AnnotationActionViewModel(Wording.Annotations.recenter, '\uF78C'.ToString(), ResetGlobalMatrixCommand, false)
                }
                .Concat(ContextualActions)
                .Concat(ContextualTextActions).ToList();
        }

        /// <summary>
        /// Called from the base constructor before any derived constructor body runs, so an
        /// override must not depend on fields a derived constructor sets.
        /// </summary>
        protected virtual CropRotateViewModel CreateCropRotateViewModel(AnnotationsSkiaCanvasHelper helper)
        {
            return new CropRotateViewModel(this, helper);
        }

        /// <summary>
        /// Also called from the base constructor, and before CreateCropRotateViewModel, so
        /// CropRotate is still null while the style view model is built.
        /// </summary>
        protected virtual StyleParametersViewModel CreateStyleViewModel()
        {
            return new StyleParametersViewModel(this);
        }

        #endregion

        /// <summary>
        /// Initializes crop mode activation at a specific center <see cref="SKPoint"/>.
        /// </summary>
        /// <param name="point">Point for center of cropping.</param>
        public void InitCropCenteredPoint(SKPoint point)
        {
            // The center is stored first, then the mode is toggled, so crop mode opens around that
            // point.
            CropRotate.InitCropCenteredPoint(point);
            CropRotate.ToggleCropRotateMode();
        }

        /// <summary>
        /// Set annotation options.
        /// </summary>
        public void SetAnnotationOptions(AnnotationOptions options)
        {
            // Applies options in a fixed order: permission flags, then size, color, tool and
            // density, and crop mode last, only when cropping is allowed. A tool given in the
            // options goes through SelectDrawTool. If it differs from the current tool, the board
            // is reset and that tool's default style applied after the options' size and color
            // were set.
            CanCrop = options.CanCrop;
            CanRotate = options.CanRotate;
            CanAnnotate = options.CanAnnotate;
            CanHorodatage = options.CanTimestamp;
            HorodatageFormat = options.TimestampFormat;
            Style.CurrentSize = options.SelectedThickness;
            if (options.SelectedColor != null)
            {
                Style.SelectColors(null, null, options.SelectedColor.Value, null);
            }

            if (options.SelectedTool != null)
            {
                SelectDrawTool(options.SelectedTool.Value);
            }
            // Density is set through the StyleParameters type itself, not through this instance's
            // Style.
            StyleParameters.Density = options.Density;
            SaveIfNoChanges = options.SaveIfNoChanges;

            if (options.CropModeCenter != null && CanCrop)
            {
                InitCropCenteredPoint(options.CropModeCenter.Value);
            }
        }

        /// <summary>
        /// Initialize originalImage from file path.
        /// </summary>
        /// <param name="filename">File path to specify file location.</param>
        public void InitOriginalImage(string filename)
        {
            _originalImage = SKBitmap.Decode(filename);
            FinishInitOriginalImage();
        }

        /// <summary>
        /// Initialize originalImage from bytes.
        /// </summary>
        /// <param name="bytes">Bytes from an already loaded image.</param>
        public void InitOriginalImage(byte[] bytes)
        {
            _originalImage = SKBitmap.Decode(bytes);
            FinishInitOriginalImage();
        }

        /// <summary>
        /// Initialize originalImage from stream.
        /// </summary>
        /// <param name="stream">Stream from an already loaded image path.</param>
        public void InitOriginalImage(Stream stream)
        {
            _originalImage = SKBitmap.Decode(stream);
            FinishInitOriginalImage();
        }

        /// <summary>
        /// Initialize originalImage from bitmap.
        /// </summary>
        /// <param name="image">Preloaded image.</param>
        public void InitOriginalImage(SKBitmap image)
        {
            // The caller's bitmap is stored by reference and becomes the original.
            _originalImage = image;
            FinishInitOriginalImage();
        }

        /// <summary>
        /// Initialize originalImage as a blank white image.
        /// </summary>
        /// <param name="size">Size of the blank image.</param>
        public void InitOriginalImage(SKSizeI size)
        {
            // A newly allocated bitmap has no guaranteed contents, so it is erased to white to
            // give a blank page.
            _originalImage = new SKBitmap(size.Width, size.Height);
            _originalImage.Erase(SKColors.White);
            FinishInitOriginalImage();
        }

        /// <summary>
        /// Updates the current tool value and unselect previous selected tool.
        /// </summary>
        /// <param name="tool">The new selected tool.</param>
        protected virtual void UpdateCurrentToolValue(AnnotationToolType tool)
        {
            // Leaves exactly one draw tool marked selected, or none when the tool has no entry in
            // DrawTools. No board reset happens here, so SelectPathForManipulation can switch to a
            // path's tool without deselecting that path.
            CurrentTool = tool;
            foreach (AnnotationToolViewModel t in DrawTools)
            {
                t.IsSelected = t.Value == tool;
            }
        }

        /// <summary>
        /// Adds a <see cref="SKPathContainer"/> to the completed list.
        /// </summary>
        /// <param name="container"><see cref="SKPathContainer"/> to add in the paths.</param>
        private void AddToCompletedPaths(SKPathContainer container)
        {
            // Every creation goes through here to get a history entry Undo can roll back. Because
            // CanUndo now sees history, validation becomes possible, which is why both commands
            // are re-evaluated.
            _completedPaths.Add(container);
            History.Add(new CreationAnnotationHistory(container));

            UndoCommand?.ChangeCanExecute();
            ValidateCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// Updates paths to adapt size change.
        /// </summary>
        /// <param name="previousRect">The previous drawing rect.</param>
        /// <param name="currentRect">The current drawing rect.</param>
        /// <param name="paths">The list of annotations to modify.</param>
        private void UpdateAnnotationPaths(SKRect previousRect, SKRect currentRect, List<SKPathContainer> paths)
        {
            // Maps annotations from one fitted rect to another: move the old rect's corner to the
            // origin, scale by the size ratio, then move to the new corner. Example: from
            // (0,0,100,50) to (20,10,220,110) the scale is 2, so a point at (50,25) goes to
            // (100,50) and then to (120,60).
            float scaleX = currentRect.Width / previousRect.Width;
            float scaleY = currentRect.Height / previousRect.Height;

            foreach (SKPathContainer pathContainer in paths)
            {
                SKMatrix updateMatrix = pathContainer.Matrix;
                SKMatrix.PostConcat(ref updateMatrix, SKMatrix.MakeTranslation(-previousRect.Left, -previousRect.Top));
                SKMatrix.PostConcat(ref updateMatrix, SKMatrix.MakeScale(scaleX, scaleY));
                SKMatrix.PostConcat(ref updateMatrix, SKMatrix.MakeTranslation(currentRect.Left, currentRect.Top));
                // Stroke width and text size use scaleX only, so when the horizontal and vertical
                // ratios differ they follow the horizontal one. In the example above a stroke of 3
                // becomes 6.
                pathContainer.StrokeSize = pathContainer.StrokeSize * scaleX;
                pathContainer.Paint.TextSize *= scaleX;
                pathContainer.SetMatrix(updateMatrix);
            }

            // The timestamp text is rescaled by the same factor, but only while the timestamp is
            // shown.
            if (Horodatage.IsHorodatageActivated)
            {
                Horodatage.SetTextSizeScale(scaleX);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every 500 ms once started. With a release at t=0, the ticks
        /// at 0 and 500 ms are too early, and the one at 1000 ms posts the merge to the UI context,
        /// so a batch closes about a second after the last pencil release. A new pencil press in
        /// between stops the timer and lets the next stroke join the batch.
        /// </summary>
        private void DrawingTimerElapsed(object info)
        {
            if (_drawingTimer != null && (DateTime.Now - _startingTime).TotalMilliseconds > 700)
            {
                _mainContext.Post(delegate { DrawCurrentPencilPaths(); }, null);
            }
        }

        #region Command Methods

        /// <summary>
        /// Select passed tool.
        /// </summary>
        /// <param name="toolType">Selected tool.</param>
        protected virtual void SelectDrawTool(AnnotationToolType toolType)
        {
            // Only a real tool change resets the board, which commits pending pencil strokes,
            // deselects and applies the new tool's default style. Reselecting the same tool only
            // refreshes the selection flags.
            if (CurrentTool != toolType)
            {
                ResetToCleanBoard();
                Style.SetDefaultStyleForTool(toolType);
                CompletedCanvasHelper.InvalidateCanvas();
            }

            UpdateCurrentToolValue(toolType);
        }

        /// <summary>
        /// Validates <see cref="CurrentText"/> modification.
        /// </summary>
        public void ValidateCurrentText()
        {
            // The editor closes first. A history entry is confirmed and the box re-measured only
            // if the text differs from the snapshot taken when the editor opened.
            CurrentTextVisible = false;
            if (SelectedPath is TextSKPathContainer textSKPathContainer && !string.Equals(_currentTextBeforeModification, CurrentText))
            {
                History.ConfirmCurrentPathChange();
                textSKPathContainer.UpdateTextRect();
                CompletedCanvasHelper.InvalidateCanvas();
            }

            // Deselects a text box that was selected only for editing because SelectLastDrawnShape
            // is off.
            if (_shouldUnselectForm)
            {
                DeselectCurrentSelectedPath();
                _shouldUnselectForm = false;
            }

            // The snapshot is cleared in every case, so the next editing session starts fresh.
            _currentTextBeforeModification = string.Empty;
        }

        /// <summary>
        /// Cancels <see cref="CurrentText"/> modification.
        /// </summary>
        public void CancelCurrentText()
        {
            CurrentTextVisible = false;
            // An empty or null snapshot means the box had no text before editing, so the latest
            // history entry is popped with Undo instead of restoring text.
            if (string.IsNullOrEmpty(_currentTextBeforeModification))
            {
                Undo();
            }
            else
            {
                // Restoring goes through the CurrentText setter, which redraws but raises no
                // notification, hence the explicit one.
                CurrentText = _currentTextBeforeModification;
                OnPropertyChanged(nameof(CurrentText));

                if (_shouldUnselectForm)
                {
                    _shouldUnselectForm = false;
                    DeselectCurrentSelectedPath();
                    CompletedCanvasHelper.InvalidateCanvas();
                }
            }

            _currentTextBeforeModification = string.Empty;
        }
        #endregion

        #region Canvas modifications Helper

        /// <summary>
        /// Skips next rotation update.
        /// </summary>
        public void NoUpdateNeeded()
        {
            _noUpdateNeeded = true;
        }

        /// <summary>
        /// Proceeds to next crop rect update.
        /// </summary>
        public void NeedUpdateAfterCrop()
        {
            _needUpdateAfterCrop = true;
        }

        /// <summary>
        /// Drawing handle.
        /// </summary>
        public void DrawCurrentPencilPaths()
        {
            // Stopping the timer first ends the batch. With nothing batched the call does nothing
            // else, so ResetToCleanBoard and ComputeFinalData can call it unconditionally.
            _drawingTimer.Change(Timeout.Infinite, 500);
            if (_inCreationPencilPaths.Any())
            {
                // All batched strokes are appended into one new path that takes the first stroke's
                // paint and starting point. The batch therefore becomes a single annotation and a
                // single undo step.
                SKPathContainer pathContainer = CreateNewPathContainer(new SKPath(), _inCreationPencilPaths.First().Paint, AnnotationToolType.Pencil);
                pathContainer.InitFirstPoint(_inCreationPencilPaths.First().Path.Points.First());
                foreach (SKPathContainer pathPoints in _inCreationPencilPaths)
                {
                    pathContainer.Path.AddPath(pathPoints.Path, SKPathAddMode.Append);
                }

                // Batched points are in screen pixels, while the completed canvas draws under the
                // global image matrix. Giving the container the inverse matrix places the strokes
                // where they were drawn at the current zoom.
                ImageContainer.Matrix.TryInvert(out SKMatrix updateMatrix);
                pathContainer.SetMatrix(updateMatrix);
                AddToCompletedPaths(pathContainer);

                // The merged batch is selected only when SelectLastDrawnShape is on and either
                // nothing is selected or no touch is manipulating a selection.
                if (SelectedPath == null || !_inManipulationPathIds.Any())
                {
                    if (_selectLastDrawnShape)
                    {
                        SelectPathForManipulation(pathContainer);
                    }
                }

                _inCreationPencilPaths.Clear();
                CompletedCanvasHelper.InvalidateCanvas();
                ProgressCanvasHelper.InvalidateCanvas();
                ValidateCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets the completed paths.
        /// </summary>
        /// <returns>List of paths</returns>
        public List<SKPathContainer> GetCompletedPaths()
        {
            // Returns the live list itself, not a copy, so callers that modify it change the
            // annotations directly.
            return _completedPaths;
        }

        /// <summary>
        /// Returns a point transformed by current global matrix.
        /// </summary>
        /// <param name="point">Point read from screen.</param>
        /// <param name="result">Transformed point.</param>
        private void GlobalMatrixTraitment(SKPoint point, out SKPoint result)
        {
            // With the hand tool, points stay in screen pixels because they drive the global
            // matrix itself. Other tools map them through its inverse into the unzoomed space
            // completed annotations use. Example: at 2x zoom with no pan, screen (200,100) becomes
            // (100,50).
            if (CurrentTool != AnnotationToolType.Hand)
            {
                ImageContainer.Matrix.TryInvert(out SKMatrix inverseMatrix);
                result = inverseMatrix.MapPoint(point);
            }
            else
            {
                result = point;
            }
        }

        /// <summary>
        /// Resets the global matrix.
        /// </summary>
        protected virtual void ResetGlobalMatrix()
        {
            // Identity means no zoom or pan. The background repaint then redraws the fitted image
            // and invalidates the other canvases.
            ImageContainer.SetMatrix(SKMatrix.MakeIdentity());
            IsGlobalMatrixNotIdentity = false;
            BackgroundCanvasHelper.InvalidateCanvas();
        }

        /// <summary>
        /// Gets the original image.
        /// </summary>
        /// <returns>Value of <see cref="_originalImage"/>.</returns>
        public SKBitmap GetOriginalImage()
        {
            return _originalImage;
        }

        /// <summary>
        /// Sets the original image.
        /// </summary>
        /// <param name="bitmap">Value of <see cref="_originalImage"/>.</param>
        public void SetOriginalImage(SKBitmap bitmap)
        {
            _originalImage = bitmap;
        }

        /// <summary>
        /// Gets the drawing rect.
        /// </summary>
        /// <returns>Value of <see cref="_drawingRect"/>.</returns>
        public SKRect GetDrawingRect()
        {
            return _drawingRect;
        }
        #endregion

        #region Annotations Events Helpers

        /// <summary>
        /// Called when the user use undo action.
        /// </summary>
        private bool CanUndo()
        {
            // Undo needs at least one history entry and no ongoing load. CanValidate reuses this
            // as its has-changes test.
            return !IsLoading && History.Any();
        }

        /// <summary>
        /// Called when the user use undo action.
        /// </summary>
        private void Undo()
        {
            // ResetToCleanBoard runs first and commits any waiting pencil batch, so that batch
            // becomes the entry this call pops. The rollback receives the completed list by
            // reference and can restore paths or an earlier image. When the image changes, the
            // restored one becomes the original and the replaced bitmap is disposed.
            if (History.Any())
            {
                History.SetCurrentPathChange(null);
                ResetToCleanBoard();
                SKBitmap previousImage = ImageContainer.Image;
                History.PopLast().RollBack(ref _completedPaths, ImageContainer);

                if (ImageContainer.Image != previousImage)
                {
                    _originalImage = ImageContainer.Image;
                    previousImage.Dispose();
                }

                // Annotations restored by the rollback already fit the image, so the next
                // background paint must not rescale them.
                _noUpdateNeeded = true;
                BackgroundCanvasHelper.InvalidateCanvas();
                ValidateCommand?.ChangeCanExecute();
                UndoCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Base validation does nothing and completes at once. Subclasses override it to produce
        /// output, and ComputeFinalData is available to them for that.
        /// </summary>
        protected virtual Task ValidationAsync()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Flattens the edit into a result. It commits pending pencil strokes, draws every
        /// completed annotation and the timestamp onto the container's current bitmap, sets a flag
        /// for each kind of edit and encodes the bitmap as JPEG at quality 100. Drawing changes
        /// that bitmap in place. An exception is returned in ErrorException instead of thrown, and
        /// the finally block always clears IsLoading.
        /// </summary>
        protected SKPictureData ComputeFinalData()
        {
            IsLoading = true;
            // Flushed here because batched strokes are not yet in _completedPaths.
            DrawCurrentPencilPaths();

            SKPictureData result = new SKPictureData();
            try
            {
                SKBitmap image = ImageContainer.Image;
                using (SKCanvas imageCanvas = new SKCanvas(image))
                {
                    // Each annotation is reduced to its draw data. Only text tools carry text and
                    // underline; other tools get an empty string and false.
                    List<PathDrawInfos> paths = _completedPaths.Select(t => new PathDrawInfos(t.Path, t.Paint, t.Matrix, t.CurrentAngle, t.Tool.IsTextTool() ? (t as TextSKPathContainer).Text : string.Empty,
                        t.AppliedInternalColor, t.AppliedExternalColor, t.AppliedBackgroundColor,
                        t.Tool.IsTextTool() ? (t as TextSKPathContainer).IsUnderlined : false, t.Tool)).ToList();
                    PathContainerHelper.DrawPathOnFinalCanvas(imageCanvas, paths, image, _drawingRect);
                    // The annotation flag is set whenever any annotation exists, whether or not it
                    // changed since loading.
                    if (paths.Any())
                    {
                        result.Changes |= PictureChanges.Annotation;
                    }

                    if (Horodatage.IsHorodatageActivated)
                    {
                        PathContainerHelper.DrawHorodatageOnFinalCanvas(imageCanvas, Horodatage, image);
                        result.Changes |= PictureChanges.Timestamp;
                    }

                    if (isCropped)
                    {
                        result.Changes |= PictureChanges.Crop;
                    }

                    // Rotation counts when done in crop mode or when Rotate's accumulated angle is
                    // not a full turn. Four quarter turns bring rotationAngle back to 0, so on
                    // their own they set no flag.
                    if (isRotatedInCropMode || rotationAngle != 0)
                    {
                        result.Changes |= PictureChanges.Rotate;
                    }
                }

                SKData imageData;
                using (SKImage imageForEncode = SKImage.FromBitmap(image))
                {
                    imageData = imageForEncode.Encode(SKEncodedImageFormat.Jpeg, 100);
                }

                result.Data = imageData;
                return result;
            }
            catch (Exception exception)
            {
                result.ErrorException = exception;
                return result;
            }
            finally
            {
                IsLoading = false;
            }
        }

        protected virtual bool CanValidate()
        {
            // Validation needs no ongoing load, plus one of these: saving unchanged images is
            // enabled, a timestamp is active, or at least one history entry exists.
            return !IsLoading && (SaveIfNoChanges || (Horodatage.IsHorodatageActivated) || CanUndo());
        }

        protected virtual Task Cancel()
        {
            // Base cancel just completes; subclasses override it.
            return Task.FromResult(true);
        }

        private bool CanSecondaryButton()
        {
            // Shared predicate for every action that needs a selection.
            return SelectedPath != null;
        }

        private void DeleteSelectedAnnotation()
        {
            // Deselects before removing, so pending style changes are saved and the command states
            // refreshed. The removal is recorded so Undo can restore the annotation.
            if (SelectedPath is SKPathContainer pathToModify)
            {
                DeselectCurrentSelectedPath();
                _completedPaths.Remove(pathToModify);
                History.Add(new DeletionAnnotationHistory(pathToModify));
                CompletedCanvasHelper.InvalidateCanvas();
                ValidateCommand?.ChangeCanExecute();
                UndoCommand?.ChangeCanExecute();
            }
        }

        private void RotateSelectedAnnotation()
        {
            if (SelectedPath is SKPathContainer pathToModify)
            {
                // The matrix snapshot is recorded before the turn, so Undo restores the previous
                // orientation.
                History.Add(new MatrixChangeHistory(pathToModify));
                pathToModify.Simulate90Rotation();
                CompletedCanvasHelper.InvalidateCanvas();
                UndoCommand?.ChangeCanExecute();
            }
        }

        private string FindTextAlignIcon()
        {
            if (SelectedPath is TextSKPathContainer textSKPathContainer)
            {
                switch (textSKPathContainer.Paint.TextAlign)
                {
                    case SKTextAlign.Left:
                        {
                            return '\uF036'.ToString();
                        }
                    case SKTextAlign.Center:
                        {
                            return '\uF037'.ToString();
                        }
                    case SKTextAlign.Right:
                        {
                            return '\uF038'.ToString();
                        }
                }
            }
            // The left-align glyph is also the fallback when nothing is selected or the selection
            // is not text.
            return '\uF036'.ToString();
        }

        private void ChangeTextAlign()
        {
            if (SelectedPath is TextSKPathContainer textSKPathContainer)
            {
                // Alignment cycles Left, Center, Right and back to Left. This change, like the
                // bold, italic and underline toggles, adds no history entry.
                SKTextAlign currentAlignement = textSKPathContainer.Paint.TextAlign;
                switch (currentAlignement)
                {
                    case SKTextAlign.Left:
                        {
                            currentAlignement = SKTextAlign.Center;
                            break;
                        }
                    case SKTextAlign.Center:
                        {
                            currentAlignement = SKTextAlign.Right;
                            break;
                        }
                    case SKTextAlign.Right:
                        {
                            currentAlignement = SKTextAlign.Left;
                            break;
                        }
                }
                textSKPathContainer.Paint.TextAlign = currentAlignement;
                CompletedCanvasHelper.InvalidateCanvas();
            }
        }

        private bool IsSelectedPathBold()
        {
            return SelectedPath is TextSKPathContainer textSKPathContainer && textSKPathContainer.IsBold;
        }

        private void ChangeBold()
        {
            if (SelectedPath is TextSKPathContainer textSKPathContainer)
            {
                // The typeface is rebuilt with bold flipped and italic kept as is.
                textSKPathContainer.Paint.Typeface = SkiaPaintFactory.GetDefaultTypeface(!textSKPathContainer.IsBold, textSKPathContainer.IsItalic);
                CompletedCanvasHelper.InvalidateCanvas();
                _boldActionViewModel.UpdateActivated();
            }
        }

        private bool IsSelectedPathItalic()
        {
            return SelectedPath is TextSKPathContainer textSKPathContainer && textSKPathContainer.IsItalic;
        }

        private void ChangeItalic()
        {
            if (SelectedPath is TextSKPathContainer textSKPathContainer)
            {
                // Same as ChangeBold, with italic flipped and bold kept.
                textSKPathContainer.Paint.Typeface = SkiaPaintFactory.GetDefaultTypeface(textSKPathContainer.IsBold, !textSKPathContainer.IsItalic);
                CompletedCanvasHelper.InvalidateCanvas();
                _italicActionViewModel.UpdateActivated();
            }
        }

        private bool IsSelectedPathUnderlined()
        {
            return SelectedPath is TextSKPathContainer textSKPathContainer && textSKPathContainer.IsUnderlined;
        }

        private void ChangeUnderline()
        {
            if (SelectedPath is TextSKPathContainer textSKPathContainer)
            {
                // Underline is a container flag, not a typeface property. ComputeFinalData passes
                // it separately to the final drawing.
                textSKPathContainer.IsUnderlined = !IsSelectedPathUnderlined();
                CompletedCanvasHelper.InvalidateCanvas();
                _underlinedActionViewModel.UpdateActivated();
            }
        }

        private void Rotate()
        {
            // Quarter-turns the whole image. The current bitmap and paths are recorded for undo,
            // the original is rotated by 90 degrees, and each annotation is rescaled and rotated
            // about the drawing-rect center to follow the picture.
            History.Add(new ImageChangeHistory(ImageContainer.Image, GetCompletedPaths()));
            ImageContainer.Image = SolbeRia.Annotations.CropRotate.CropRotateHelper.RotateBitmap(GetOriginalImage(), SolbeRia.Annotations.CropRotate.Rotation.ROTATION90);

            float rad = (float)ManipulationHelper.DegreeToRad(SolbeRia.Annotations.CropRotate.RotationExtensions.GetAngleFromRotation(SolbeRia.Annotations.CropRotate.Rotation.ROTATION90));
            foreach (SKPathContainer pathC in GetCompletedPaths())
            {
                SKMatrix updateMatrix = pathC.Matrix;

                // scale is the fit factor of the rotated bitmap, and scale2 is that of the
                // unrotated one, since its sides are the swapped sides. Example: canvas 1000x500,
                // image 400x200 turning into 200x400: scale = min(1000/200, 500/400) = 1.25 and
                // scale2 = min(1000/400, 500/200) = 2.5. Paths therefore shrink by 0.5 around the
                // center, and the old 1000x500 fit, turned and halved, matches the new 250x500
                // fit.
                float scale = Math.Min(_canvasRect.Width / ImageContainer.Image.Width, _canvasRect.Height / ImageContainer.Image.Height);
                float scale2 = Math.Min(_canvasRect.Width / ImageContainer.Image.Height, _canvasRect.Height / ImageContainer.Image.Width);

                SKMatrix.PostConcat(ref updateMatrix, SKMatrix.MakeTranslation(-_drawingRect.MidX, -_drawingRect.MidY));
                SKMatrix.PostConcat(ref updateMatrix, SKMatrix.MakeScale(scale / scale2, scale / scale2));
                SKMatrix.PostConcat(ref updateMatrix, SKMatrix.MakeTranslation(_drawingRect.MidX, _drawingRect.MidY));
                // The rotation is applied last, about the same center used for the scaling.
                SKMatrix.PostConcat(ref updateMatrix, SKMatrix.MakeRotation(rad, _drawingRect.MidX, _drawingRect.MidY));
                pathC.SetMatrix(updateMatrix);
                if (pathC is TextSKPathContainer text)
                {
                    // Text annotations also accumulate the angle in CurrentAngle, which
                    // ComputeFinalData passes on for final drawing.
                    text.CurrentAngle += rad;
                }
            }

            // The rotated bitmap becomes the original, so further turns and crops start from it.
            SetOriginalImage(ImageContainer.Image);
            // Example: 270 + 90 = 360, which the modulo reduces to 0.
            rotationAngle += 90;
            rotationAngle %= 360;
            // Paths were already adjusted above, so the next background paint must not rescale
            // them again.
            NoUpdateNeeded();
            UndoCommand?.ChangeCanExecute();
            ValidateCommand?.ChangeCanExecute();
            BackgroundCanvasHelper.InvalidateCanvas();
        }

        private void SelectPathForManipulation(SKPathContainer pathC)
        {
            // Selection is exclusive, so the previous one is released first. Passing null only
            // deselects.
            DeselectCurrentSelectedPath();

            if (pathC != null)
            {
                pathC.IsSelected = true;
                pathC.UpdateManipulationContours();
                if (pathC is TextSKPathContainer)
                {
                    OnPropertyChanged(nameof(CurrentText));
                }

                // The style panel and CurrentTool mirror the selected annotation, so sliders and
                // color pickers then act on it through the Style*Changed methods.
                Style.UpdateCurrentStyle(pathC.InternalColor, pathC.ExternalColor, pathC.BackgroundColor, pathC.Alpha, pathC.StrokeSize, pathC.Tool);
                // UpdateCurrentToolValue is used instead of SelectDrawTool, because the latter
                // would reset the board and deselect the path just selected.
                UpdateCurrentToolValue(pathC.Tool);

                if (Style.ParametersDisplayed)
                {
                    // While the parameters panel is open, the starting style is captured so a
                    // style edit can be undone.
                    History.SetCurrentStyleChange(new StyleChangeHistory(pathC.Id, pathC.InternalColor, pathC.ExternalColor, pathC.BackgroundColor, pathC.StrokeSize, pathC.Alpha));
                }

                ChangeCanExecuteSecondaryActions();
                OnPropertyChanged(nameof(CurrentTextVisible));
                Style.SelectInternalColorCommand?.ChangeCanExecute();
                Style.SelectExternalColorCommand?.ChangeCanExecute();
            }
        }

        public SKPathContainer DeselectCurrentSelectedPath()
        {
            // Pending style edits are saved before letting go. A path that still has active
            // touches stays selected, so releasing one finger of a two-finger manipulation does
            // not drop it. Returns the path that was selected, or null.
            SKPathContainer pathC = SelectedPath;
            if (pathC != null)
            {
                Style.SaveStyleChanges();
                pathC.IsSelected = pathC.AnyCurrentTouches();
                ChangeCanExecuteSecondaryActions();
                Style.SelectInternalColorCommand?.ChangeCanExecute();
                Style.SelectExternalColorCommand?.ChangeCanExecute();
            }
            return pathC;
        }

        public void ChangeCanExecuteSecondaryActions()
        {
            // Called whenever the selection changes, because every command here depends on
            // SelectedPath and the icons and activated states read the selected text's formatting.
            DeleteSelectedAnnotationCommand?.ChangeCanExecute();
            RotateSelectedAnnotationCommand?.ChangeCanExecute();
            ChangeTextAlignCommand?.ChangeCanExecute();
            ChangeBoldCommand?.ChangeCanExecute();
            ChangeItalicCommand?.ChangeCanExecute();
            ChangeUnderlineCommand?.ChangeCanExecute();
            OnPropertyChanged(nameof(SecondaryActionsVisible));
            OnPropertyChanged(nameof(SecondaryActionsBarVisible));

            foreach (AnnotationActionViewModel action in SecondaryActions)
            {
                if (action is AnnotationMultipleActionsViewModel)
                {
                    (action as AnnotationMultipleActionsViewModel)?.UpdateIcon();
                }

                if (action is AnnotationActivableActionViewModel)
                {
                    (action as AnnotationActivableActionViewModel)?.UpdateActivated();
                }
            }
        }

        #endregion

        #region Canvas Events Helper
        /// <summary>
        /// Update all completed paths.
        /// </summary>
        /// <param name="previousRect">Previous size.</param>
        private void UpdateFromUpdateTags(SKRect previousRect)
        {
            // After a crop, annotations are mapped from the crop rect to the new drawing rect.
            // Otherwise they are mapped from the previous drawing rect unless a skip was
            // requested. Both one-shot flags are cleared on every call.
            List<SKPathContainer> paths = _completedPaths;
            if (_needUpdateAfterCrop)
            {
                UpdateAnnotationPaths(CropRotate.GetAndResetCropRect(), _drawingRect, paths.ToList());
            }
            else if (!_noUpdateNeeded)
            {
                UpdateAnnotationPaths(previousRect, _drawingRect, paths.ToList());
            }

            _needUpdateAfterCrop = false;
            _noUpdateNeeded = false;
        }

        public void OnCanvasCompletedPathsPaintSurface(SKSurface surface, SKImageInfo info)
        {
            // Completed annotations and the timestamp are drawn under the global matrix. Selection
            // contours are drawn after the restore, in screen space, with the matrix passed
            // explicitly.
            SKCanvas canvas = surface.Canvas;
            canvas.Clear();
            canvas.Save();

            SKMatrix finalMatrix = ImageContainer.Matrix;
            canvas.Concat(ref finalMatrix);
            DrawCompletedPathOnCanvas(_completedPaths, canvas);
            Horodatage.UpdateHorodatage(_drawingRect, canvas);
            canvas.Restore();

            if (SelectedPath is SKPathContainer pathC)
            {
                pathC.DrawContours(canvas, ImageContainer.Matrix);
            }
        }

        public void OnCanvasProgressPathsPaintSurface(SKSurface surface, SKImageInfo info)
        {
            SKCanvas canvas = surface.Canvas;
            canvas.Clear();

            // In-progress strokes are already in screen pixels, so they are drawn without the
            // global matrix; only the stroke width is scaled by the matrix's horizontal scale to
            // match zoomed completed strokes. Example: width 4 at ScaleX 2.5 draws 10 pixels wide.
            // The paint is cloned so the container's own width stays unchanged.
            foreach (SKPathContainer pathContainer in _inProgressPaths.Values)
            {
                SKPaint copyPaint = pathContainer.Paint.Clone();
                copyPaint.StrokeWidth *= ImageContainer.Matrix.ScaleX;
                pathContainer.DrawProgress(canvas, copyPaint);
            }
            foreach (SKPathContainer pathContainer in _inCreationPencilPaths)
            {
                SKPaint copyPaint = pathContainer.Paint.Clone();
                copyPaint.StrokeWidth *= ImageContainer.Matrix.ScaleX;
                pathContainer.DrawProgress(canvas, copyPaint);
            }
        }

        public void OnCanvasBackViewPaintSurface(SKSurface surface, SKImageInfo info)
        {
            // This paint drives the layout. It refits the image into the canvas, records the new
            // drawing rect and rescales annotations from the previous rect, then invalidates every
            // other canvas so they draw against the new rect.
            SKCanvas canvas = surface.Canvas;
            canvas.Clear();
            canvas.Save();

            SKMatrix finalMatrix = ImageContainer?.Matrix ?? SKMatrix.MakeIdentity();
            canvas.Concat(ref finalMatrix);
            // Recorded even when no image is set; Rotate reads it.
            _canvasRect = info.Rect;
            if (ImageContainer?.Image != null)
            {
                SKRect previousRect = _drawingRect;
                _drawingRect = BitmapHelper.DrawBitmap(canvas, ImageContainer.Image, info.Rect, BitmapStretch.Uniform, BitmapAlignment.Center,
                    BitmapAlignment.Center);

                UpdateFromUpdateTags(previousRect);
                CropRotate.ResetRotation();
                Horodatage.UpdateHorodatage(_drawingRect);
                canvas.Restore();
                ProgressCanvasHelper.InvalidateCanvas();
                CompletedCanvasHelper.InvalidateCanvas();
                CropRotate.CropCanvasHelper.InvalidateCanvas();
                MaskCanvasHelper.InvalidateCanvas();
            }

            if (Style.ParametersDisplayed)
            {
                // Each background repaint closes the style parameters panel if it is open.
                Style.ToggleParameters(false);
            }
        }

        public void OnCanvasMaskPaintSurface(SKSurface surface, SKImageInfo info)
        {
            // Paints black over the whole canvas except the image area, by subtracting the drawing
            // rect from a region covering the canvas and filling what remains. In crop mode the
            // crop view's rect is used. Otherwise the drawing rect is mapped through the global
            // matrix, so the mask follows zoom and pan. Float edges are truncated to ints, so 10.7
            // becomes 10.
            SKCanvas canvas = surface.Canvas;
            canvas.Clear();
            SKRect drawingRect = CropRotate.IsCropRotateModeActivated ? CropRotate.GetDrawingRect() : ImageContainer.Matrix.MapRect(_drawingRect);

            using (SKRegion totalRegion = new SKRegion())
            using (SKRegion cropRegion = new SKRegion())
            {
                totalRegion.SetRect(new SKRectI(0, 0, info.Width, info.Height));
                SKRectI drawingRectint = new SKRectI((int)drawingRect.Left, (int)drawingRect.Top, (int)drawingRect.Right, (int)drawingRect.Bottom);
                cropRegion.SetRect(drawingRectint);

                totalRegion.Op(cropRegion, SKRegionOperation.Difference);

                SKPaint blackPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = SKColors.Black
                };

                canvas.Save();
                canvas.ClipRegion(totalRegion, SKClipOperation.Intersect);
                canvas.DrawPaint(blackPaint);
                canvas.Restore();
            }
        }

        public void DrawCompletedPathOnCanvas(List<SKPathContainer> paths, SKCanvas canvas, Dictionary<int, SKMatrix> matrixes = null)
        {
            // Optional per-id matrices replace a container's own matrix for this draw only. Every
            // path is drawn with the current crop rotation angle.
            foreach (SKPathContainer pathContainer in paths)
            {
                SKMatrix? matrix = null;
                if (matrixes != null && matrixes.ContainsKey(pathContainer.Id))
                {
                    matrix = matrixes[pathContainer.Id];
                }
                pathContainer.Draw(canvas, null, matrix, CropRotate.CurrentRotation.GetAngleFromRotation());
            }
        }
        #endregion

        private void UpdateEraserActivity(SKPoint ptPressed, long touchId)
        {
            // Tests each completed annotation against the move from the touch's previous point to
            // the current one. Removing at index j shifts the list, so j is decremented to check
            // the element that moved into that slot. Each erased annotation gets its own history
            // entry, and the touch must already be tracked in _touchPoints.
            for (int j = 0; j < _completedPaths.Count; j++)
            {
                SKPathContainer pathC = _completedPaths.ElementAt(j);
                if (pathC.CanBeErased(ptPressed, _touchPoints[touchId].PreviousPoint))
                {
                    _completedPaths.Remove(pathC);
                    j--;
                    History.Add(new DeletionAnnotationHistory(pathC));
                    CompletedCanvasHelper.InvalidateCanvas();
                    ValidateCommand?.ChangeCanExecute();
                    UndoCommand?.ChangeCanExecute();
                }
            }
        }

        public void ManageTouch(long touchId, TouchType touchType, SKPoint location)
        {
            // Central touch state machine. Each event is converted to canvas pixels (ptPressed)
            // and, unless the hand tool is active, into unzoomed coordinates (globalMatrixPoint).
            // At most two touches are tracked; each one draws a new stroke or shape, erases,
            // manipulates the selection, or pans and zooms the image. The local tool variable can
            // switch to Hand for the current event when two touches form a gesture, without
            // changing CurrentTool.
            float delta = Style.GetDeltaFromPencilSize();
            SKPoint ptPressed = ProgressCanvasHelper.ConvertToPixel(location);
            GlobalMatrixTraitment(ptPressed, out SKPoint globalMatrixPoint);
            SKPathContainer pathToModify = SelectedPath;
            AnnotationToolType tool = CurrentTool;

            // A pre-touch snapshot of a selected non-text annotation is held until it is confirmed
            // on release, so a whole drag becomes one undo step. A snapshot already pending is not
            // overwritten.
            if (pathToModify != null && !pathToModify.Tool.IsTextTool() && History.GetCurrentMatrixChange() == null)
            {
                History.SetCurrentMatrixChange(new MatrixChangeHistory(pathToModify));
            }
            // For text, the path-change record is replaced on every event.
            if (pathToModify is TextSKPathContainer textSKPathContainer)
            {
                History.SetCurrentPathChange(new PathTextChangeHistory(textSKPathContainer));
            }
            switch (touchType)
            {
                case TouchType.Pressed:
                    {
                        // Pressed: a third touch or a repeated id is ignored.
                        if (_touchPoints.Count < 2 && !_touchPoints.ContainsKey(touchId))
                        {
                            // Outside hand mode a second touch is accepted only if a tracked touch
                            // is still a tap, or if a selection exists and some touch is
                            // manipulating it. Otherwise it is dropped.
                            if (_touchPoints.Any() && tool != AnnotationToolType.Hand)
                            {
                                if (!_touchPoints.Any(
                                    (t) => t.Value.IsTap) && (pathToModify == null || !_touchPoints.Any(
                                    (t) => t.Value.IsSelectionTouch)))
                                {
                                    break;
                                }
                            }

                            _touchPoints.Add(touchId, new TouchManipulationInfo(globalMatrixPoint));
                            _touchPoints[touchId].StartWatch();
                            _touchPoints[touchId].InitPtPressed(ptPressed);

                            // Two touches that are both still taps, with no selection being
                            // manipulated, become a pan/zoom gesture. Pending pencil strokes are
                            // committed, the stroke the first finger began is discarded and the
                            // first touch is handed to the image container; the new touch then
                            // takes the hand branch below.
                            if (tool != AnnotationToolType.Hand && _touchPoints.Count == 2)
                            {
                                if ((pathToModify == null || !_touchPoints.Any(
                                    (p) => p.Value.IsSelectionTouch)) && !_touchPoints.Any(
                                    (t) => !t.Value.IsTap))
                                {
                                    DrawCurrentPencilPaths();
                                    tool = AnnotationToolType.Hand;
                                    _inProgressPaths.Clear();
                                    _inManipulationPathIds.Add(_touchPoints.First().Key);
                                    ImageContainer.ManageTouch(_touchPoints.First().Key, touchType, _touchPoints.First().Value.PtPressedInit, _drawingRect);
                                }
                            }

                            if (tool == AnnotationToolType.Eraser)
                            {
                                UpdateEraserActivity(globalMatrixPoint, touchId);
                            }
                            else if (tool != AnnotationToolType.Hand)
                            {
                                // A press on the selected annotation, or any press while it is
                                // already being manipulated, joins the manipulation.
                                if (pathToModify != null && (pathToModify.HitTest(globalMatrixPoint) || _inManipulationPathIds.Any()))
                                {
                                    _inManipulationPathIds.Add(touchId);
                                    _touchPoints[touchId].IsSelectionTouch = true;
                                    pathToModify.ManageTouch(touchId, touchType, globalMatrixPoint, _drawingRect);
                                    CompletedCanvasHelper.InvalidateCanvas();
                                }
                                else if (!_inManipulationPathIds.Any() && !_inProgressPaths.ContainsKey(touchId) && SKRect.Inflate(_drawingRect, -delta, -delta).Contains(globalMatrixPoint) && CanAnnotate)
                                {
                                    // A new annotation starts only when nothing is being
                                    // manipulated, this touch has no path yet, the point lies
                                    // inside the drawing rect shrunk by delta, and annotating is
                                    // allowed. Example: with drawing rect (0,0,400,300) and delta
                                    // 5, a press at (2,100) starts nothing.
                                    SKPathContainer pathContainer = null;
                                    if (CurrentTool.IsTextTool())
                                    {
                                        // While dragged, text boxes use a preview paint with a
                                        // clear fill and a black outline; the release swaps in the
                                        // real style.
                                        pathContainer = CreateNewTextPathContainer(string.Empty, new SKPath(), SkiaPaintFactory.TextProgressPaint, CurrentTool);
                                        pathContainer.InternalColor = SKColors.Transparent;
                                        pathContainer.ExternalColor = SKColors.Black;
                                    }
                                    else
                                    {
                                        pathContainer = CreateNewPathContainer(new SKPath(), Style.GetCurrentDrawPaint(CurrentTool), CurrentTool);
                                        // A pencil press stops the merge timer, so the pending
                                        // batch waits and this stroke can join it.
                                        if (CurrentTool == AnnotationToolType.Pencil && _drawingTimer != null)
                                        {
                                            _drawingTimer.Change(Timeout.Infinite, 500);
                                            _startingTime = DateTime.MinValue;
                                        }
                                    }
                                    // In-progress paths store raw canvas pixels, not unzoomed
                                    // points.
                                    pathContainer.InitFirstPoint(ptPressed);
                                    _inProgressPaths.Add(touchId, pathContainer);
                                    ProgressCanvasHelper.InvalidateCanvas();
                                }
                            }
                            else
                            {
                                // Hand tool: any selection is released and the touch drives the
                                // image matrix.
                                DeselectCurrentSelectedPath();
                                _inManipulationPathIds.Add(touchId);
                                ImageContainer.ManageTouch(touchId, touchType, ptPressed, _drawingRect);
                            }
                        }
                    }
                    break;

                case TouchType.Moved:
                    {
                        if (_touchPoints.ContainsKey(touchId))
                        {
                            // isTap is checked against the position before this move is recorded.
                            bool isTap = _touchPoints[touchId].CheckIsTap(globalMatrixPoint);
                            _touchPoints[touchId].UpdatePosition(globalMatrixPoint);

                            // Two manipulating touches with none on the selection are treated as a
                            // pan/zoom gesture for this event.
                            if (tool != AnnotationToolType.Hand && _inManipulationPathIds.Count == 2)
                            {
                                if (pathToModify == null || !_touchPoints.Any(
                                    (p) => p.Value.IsSelectionTouch))
                                {

                                    tool = AnnotationToolType.Hand;
                                }
                            }

                            if (tool == AnnotationToolType.Eraser)
                            {
                                UpdateEraserActivity(globalMatrixPoint, touchId);
                            }
                            else if (tool != AnnotationToolType.Hand)
                            {
                                if (pathToModify != null && _inManipulationPathIds.Contains(touchId))
                                {
                                    pathToModify.ManageTouch(touchId, touchType, globalMatrixPoint, _drawingRect);
                                    CompletedCanvasHelper.InvalidateCanvas();
                                }
                                else if (_inProgressPaths.ContainsKey(touchId) && _touchPoints.ContainsKey(touchId))
                                {
                                    // Dragging a new stroke beyond tap distance with a single
                                    // finger releases the current selection.
                                    if (pathToModify != null && !isTap && _touchPoints.Count < 2)
                                    {
                                        DeselectCurrentSelectedPath();
                                        CompletedCanvasHelper.InvalidateCanvas();
                                    }
                                    SKPathContainer pathContainer = _inProgressPaths[touchId];
                                    if (!tool.IsTextTool() && !_inCreationPencilPaths.Any())
                                    {
                                        // While the stroke is still within tap distance its
                                        // outline is transparent, so it shows no outline yet. This
                                        // is skipped for text and while a pencil batch is pending.
                                        pathContainer.ExternalColor = _touchPoints[touchId].CheckIsTap(globalMatrixPoint) ? SKColors.Transparent : Style.GetCurrentExternalColor(true, pathContainer.Tool);
                                    }
                                    pathContainer.Path.LineTo(ptPressed);
                                    if (tool.IsShapeTool() || tool.IsTextTool())
                                    {
                                        // Shapes and text boxes rebuild their outline from the
                                        // start point to the current point on every move.
                                        pathContainer.ConvertShapeAnnot(ptPressed);
                                    }
                                    ProgressCanvasHelper.InvalidateCanvas();
                                }
                            }
                            else
                            {
                                if (!isTap) //we proceed the move only if we move a bit more than the click error
                                {
                                    ImageContainer.ManageTouch(touchId, touchType, ptPressed, _drawingRect);
                                    // Any actual pan or zoom marks the matrix as not identity,
                                    // which enables recenter.
                                    IsGlobalMatrixNotIdentity = true;
                                    BackgroundCanvasHelper.InvalidateCanvas();
                                }
                            }
                        }
                    }
                    break;

                case TouchType.Released:
                    {
                        if (_touchPoints.ContainsKey(touchId))
                        {
                            bool isTap = _touchPoints[touchId].CheckIsTap(globalMatrixPoint);

                            // Released: the same two-touch rule decides whether this release
                            // belongs to a gesture.
                            if (tool != AnnotationToolType.Hand && _touchPoints.Count == 2)
                            {
                                if (pathToModify == null || !_touchPoints.Any(
                                    (p) => p.Value.IsSelectionTouch))
                                {
                                    tool = AnnotationToolType.Hand;
                                }
                            }

                            if (tool != AnnotationToolType.Eraser && tool != AnnotationToolType.Hand)
                            {
                                if (pathToModify != null && _inManipulationPathIds.Contains(touchId))
                                {
                                    pathToModify.ManageTouch(touchId, touchType, globalMatrixPoint, _drawingRect);
                                    _inManipulationPathIds.Remove(touchId);
                                    CompletedCanvasHelper.InvalidateCanvas();
                                    // A drag of a non-text annotation is committed as one history
                                    // entry only when this is the last tracked touch, so lifting
                                    // one finger of two keeps the snapshot pending.
                                    if (!pathToModify.Tool.IsTextTool() && History.GetCurrentMatrixChange() != null && _touchPoints.Count < 2)
                                    {
                                        Style.SaveStyleChanges();
                                        History.ConfirmCurrentMatrixChange();
                                        UndoCommand?.ChangeCanExecute();
                                    }
                                    // If its text only and the user not currently manipulating an other point then we confirm the new rect of the text box
                                    else if (pathToModify is TextSKPathContainer textToModify && _inManipulationPathIds.Count < 1 && !isTap)
                                    {
                                        textToModify.UpdateTextRect(false);
                                        History.SetCurrentMatrixChange(null);
                                        History.ConfirmCurrentPathChange();
                                    }
                                    // The text editor opens only for a tap on a text annotation
                                    // with no other touches on it and editing enabled for that
                                    // box. Any other release hides it.
                                    CurrentTextVisible = pathToModify.Tool.IsTextTool() && isTap && !pathToModify.AnyCurrentTouches() && pathToModify is TextSKPathContainer textContainer ? textContainer.TextModificationEnabled : false;
                                }
                                else if (!_inManipulationPathIds.Any() && isTap && !_inCreationPencilPaths.Any())
                                {
                                    // A tap that manipulated nothing: the list is searched from
                                    // its end, whose annotations are drawn last and therefore sit
                                    // on top.
                                    bool pathContainerSelected = false;
                                    List<SKPathContainer> reversedPaths = _completedPaths;

                                    History.SetCurrentMatrixChange(null);
                                    for (int pathIndex = reversedPaths.Count() - 1; pathIndex >= 0; pathIndex--)
                                    {
                                        SKPathContainer pathC = reversedPaths.ElementAt(pathIndex);
                                        if (pathC != null && pathC.HitTest(globalMatrixPoint, false))
                                        {
                                            pathContainerSelected = true;
                                            // The hit annotation is moved to the end, so it is
                                            // drawn above the others from now on.
                                            if (_completedPaths.Contains(pathC))
                                            {
                                                _completedPaths.Remove(pathC);
                                                _completedPaths.Add(pathC);
                                            }
                                            SelectPathForManipulation(pathC);
                                            break;
                                        }
                                    }

                                    if (!pathContainerSelected)
                                    {
                                        // A tap outside every annotation first clears an existing
                                        // selection. Only with nothing selected does a text tool
                                        // create a box.
                                        if (pathToModify != null)
                                        {
                                            DeselectCurrentSelectedPath();
                                        }
                                        else if (CurrentTool.IsTextTool() && CanAnnotate)
                                        {
                                            // Creates a 200 by 100 box centered on the tap,
                                            // completed and selected at once. The editor opens
                                            // only when the current tool is exactly Text.
                                            TextSKPathContainer pathContainer = CreateDefaultTextPath(globalMatrixPoint);
                                            AddToCompletedPaths(pathContainer);
                                            if (!_selectLastDrawnShape)
                                            {
                                                _shouldUnselectForm = true;
                                            }
                                            SelectPathForManipulation(pathContainer);
                                            CurrentTextVisible = CurrentTool == AnnotationToolType.Text;
                                            ValidateCommand?.ChangeCanExecute();
                                        }
                                    }

                                    // The in-progress path started by the tapping touch, if any,
                                    // is discarded.
                                    _inProgressPaths.Remove(touchId);
                                    CompletedCanvasHelper.InvalidateCanvas();
                                    ProgressCanvasHelper.InvalidateCanvas();
                                }
                                else if (_inProgressPaths.ContainsKey(touchId) && _touchPoints.ContainsKey(touchId))
                                {
                                    // Finishing a drawn stroke, shape or text box.
                                    History.SetCurrentMatrixChange(null);
                                    SKPathContainer pathContainer = _inProgressPaths[touchId];
                                    pathContainer.Path.LineTo(ptPressed);
                                    // Every tool except the pencil becomes an annotation at once;
                                    // pencil strokes are batched.
                                    if (CurrentTool != AnnotationToolType.Pencil)
                                    {
                                        if (CurrentTool.IsShapeTool())
                                        {
                                            pathContainer.ConvertShapeAnnot();
                                        }
                                        // As for the pencil batch, the inverse global matrix
                                        // relates the screen-pixel points to unzoomed space.
                                        ImageContainer.Matrix.TryInvert(out SKMatrix updateMatrix);
                                        pathContainer.SetMatrix(updateMatrix);
                                        AddToCompletedPaths(pathContainer);

                                        if (CurrentTool.IsTextTool())
                                        {
                                            // Now that the box is final, its preview paint and
                                            // colors are replaced by the current style.
                                            pathContainer.Paint = Style.GetCurrentDrawPaint(CurrentTool);
                                            pathContainer.InternalColor = Style.GetCurrentInternalColor(false, pathContainer.Tool);
                                            pathContainer.ExternalColor = Style.GetCurrentExternalColor(false, pathContainer.Tool);
                                            pathContainer.BackgroundColor = Style.CurrentTextBackgroundColor;
                                            CurrentTextVisible = CurrentTool == AnnotationToolType.Text;
                                        }

                                        // Text boxes are always selected so they can be edited,
                                        // while other shapes are selected only when
                                        // SelectLastDrawnShape is on. Neither happens while a
                                        // selection exists and some touch is manipulating it.
                                        if ((pathToModify == null || !_inManipulationPathIds.Any()) && (pathContainer is TextSKPathContainer || _selectLastDrawnShape))
                                        {
                                            if (!_selectLastDrawnShape)
                                            {
                                                _shouldUnselectForm = true;
                                            }
                                            SelectPathForManipulation(pathContainer);
                                        }
                                    }
                                    else
                                    {
                                        // The pencil stroke waits in the batch. The timer starts,
                                        // and the start time is reset, only when no other pencil
                                        // touch is still drawing.
                                        DeselectCurrentSelectedPath();
                                        _inCreationPencilPaths.Add(pathContainer);
                                        if (!_inProgressPaths.Any((p) => p.Key != touchId && p.Value.Tool == AnnotationToolType.Pencil))
                                        {
                                            _drawingTimer.Change(0, 500);
                                            _startingTime = DateTime.Now;
                                        }
                                    }

                                    _inProgressPaths.Remove(touchId);
                                    ProgressCanvasHelper.InvalidateCanvas();
                                    // We don't invalidate the stack completed canvas if use is using eraser on touch release event, because no changes are done
                                    if (CurrentTool != AnnotationToolType.Eraser)
                                    {
                                        CompletedCanvasHelper.InvalidateCanvas();
                                    }
                                    ValidateCommand?.ChangeCanExecute();
                                }
                            }
                            else if (tool == AnnotationToolType.Hand)
                            {
                                if (isTap) // in this case user can't move the picture, because he is touching a path container, but the touch ended without moving so we select the path
                                {
                                    // Search over all pathContainers, the one with which the user intereacted
                                    List<SKPathContainer> reversedPaths = _completedPaths;

                                    History.SetCurrentMatrixChange(null);
                                    // We reverse the order to search first on strokes just paint after the touch, BUT this behavior is complexe when we look to touch overlaping
                                    ImageContainer.Matrix.TryInvert(out SKMatrix updateMatrix);

                                    // Hand mode kept the point in screen pixels, so it is mapped
                                    // into unzoomed space here for hit testing.
                                    SKPoint realPoint = updateMatrix.MapPoint(ptPressed);

                                    for (int pathIndex = reversedPaths.Count() - 1; pathIndex >= 0; pathIndex--)
                                    {
                                        SKPathContainer pathC = reversedPaths.ElementAt(pathIndex);
                                        if (pathC != null && pathC.HitTest(realPoint, false))
                                        {
                                            if (_completedPaths.Contains(pathC))
                                            {
                                                _completedPaths.Remove(pathC);
                                                _completedPaths.Add(pathC);
                                            }
                                            SelectPathForManipulation(pathC);
                                            CompletedCanvasHelper.InvalidateCanvas();
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // A real gesture end is sent to the image container for every
                                    // tracked touch, with an empty point for the others. All
                                    // touches are then cleared, so the whole gesture ends at once.
                                    foreach (KeyValuePair<long, TouchManipulationInfo> t in _touchPoints)
                                    {
                                        ImageContainer.ManageTouch(t.Key, touchType, t.Key == touchId ? ptPressed : SKPoint.Empty, _drawingRect);
                                    }
                                    IsGlobalMatrixNotIdentity = true;
                                    _touchPoints.Clear();
                                    BackgroundCanvasHelper.InvalidateCanvas();
                                }

                                // Any hand release clears the manipulation ids.
                                _inManipulationPathIds.Clear();
                            }
                        }

                        // The touch is forgotten in every case, including touches that were
                        // ignored when pressed.
                        _touchPoints.Remove(touchId);
                    }
                    break;
            }
        }

        #region Paths helpers

        public TextSKPathContainer CreateDefaultTextPath(SKPoint center)
        {
            // Builds a 200 by 100 box centered on the given point, using the current style.
            // Example: center (300,200) gives corners (200,250) and (400,150).
            TextSKPathContainer pathContainer = CreateNewTextPathContainer(string.Empty, new SKPath(), Style.GetCurrentDrawPaint(CurrentTool), CurrentTool);
            pathContainer.InitFirstPoint(new SKPoint(center.X - 100, center.Y + 50));
            pathContainer.Path.LineTo(new SKPoint(center.X + 100, center.Y - 50));
            pathContainer.ConvertShapeAnnot();
            return pathContainer;
        }

        public SKPathContainer CreateNewPathContainer(SKPath path, SKPaint paint, AnnotationToolType tool)
        {
            // The id comes from the shared counter, the colors from the style for this tool, and
            // the opacity is truncated to a byte.
            return new SKPathContainer(_nextPathId++, path, paint)
            {
                Tool = tool,
                InternalColor = Style.GetCurrentInternalColor(false, tool),
                ExternalColor = Style.GetCurrentExternalColor(false, tool),
                Alpha = (byte)Style.CurrentOpacity
            };
        }

        public TextSKPathContainer CreateNewTextPathContainer(string text, SKPath path, SKPaint paint, AnnotationToolType tool)
        {
            // Text counterpart of CreateNewPathContainer, which also takes the style's current
            // text background color.
            return new TextSKPathContainer(_nextPathId++, path, paint)
            {
                Tool = tool,
                Text = text,
                InternalColor = Style.GetCurrentInternalColor(false, tool),
                ExternalColor = Style.GetCurrentExternalColor(false, tool),
                BackgroundColor = Style.CurrentTextBackgroundColor,
                Alpha = (byte)Style.CurrentOpacity
            };
        }

        public void ResetToCleanBoard()
        {
            // Commits pending pencil strokes and releases the selection. Tool changes and Undo
            // call it before changing state.
            DrawCurrentPencilPaths();
            DeselectCurrentSelectedPath();
            Style.ToggleParameters(true);
        }
        #endregion
    }
}
