using SkiaSharp;
using SolbeRia.Annotations.Helpers;
using SolbeRia.Annotations.History;
using SolbeRia.Annotations.Tools;
using SolbeRia.Annotations.Utils;

namespace SolbeRia.Annotations.Style
{
    /// <summary>
    /// Colours, size and opacity of the annotations being drawn, shown in the parameters panel;
    /// changing them also changes the selected annotation.
    /// </summary>
    public class StyleParametersViewModel : NotificationObject
    {
        /// <summary>
        /// Text size is this many times the stroke size.
        /// </summary>
        public const float TextSizeRatio = 4;

        public const double MaxOpacity = 255;

        private readonly AnnotationsViewModelBase _viewModel;
        private float _currentSize = StyleParameters.DefaultSize;
        private double _currentOpacity = MaxOpacity;
        private bool _parametersDisplayed;

        public StyleParametersViewModel(AnnotationsViewModelBase viewModel)
        {
            _viewModel = viewModel;
            ToggleParametersCommand = new MutexCommand(() => ToggleParameters(false), HasStyle);
            SelectInternalColorCommand = new MutexCommand<SKColor>(color => SelectColors(DoubleColorsEnabled ? color : (SKColor?)null, null, DoubleColorsEnabled ? (SKColor?)null : color, null), HasStyle);
            SelectExternalColorCommand = new MutexCommand<SKColor>(color => SelectColors(null, color, color, null), HasStyle);
        }

        public MutexCommand ToggleParametersCommand { get; }

        /// <summary>
        /// Gets the command choosing the inside colour of closed shapes (the colour of other tools).
        /// </summary>
        public MutexCommand<SKColor> SelectInternalColorCommand { get; }

        /// <summary>
        /// Gets the command choosing the colour of the strokes and text.
        /// </summary>
        public MutexCommand<SKColor> SelectExternalColorCommand { get; }

        /// <summary>
        /// Gets the colour of strokes and text.
        /// </summary>
        public SKColor CurrentColor { get; private set; } = SKColors.Red;

        /// <summary>
        /// Gets the inside colour of closed shapes.
        /// </summary>
        public SKColor CurrentInternalColor { get; private set; } = SKColors.Transparent;

        public SKColor CurrentTextBackgroundColor { get; private set; } = SKColors.White;

        /// <summary>
        /// Gets whether the current tool takes two colours: closed shapes have an inside.
        /// </summary>
        public bool DoubleColorsEnabled => _viewModel.CurrentTool.IsClosedShape();

        public bool ParametersDisplayed
        {
            get => _parametersDisplayed;
            private set
            {
                _parametersDisplayed = value;
                OnPropertyChanged(nameof(ParametersDisplayed));
            }
        }

        /// <summary>
        /// Gets or sets the stroke size in dp.
        /// </summary>
        public float CurrentSize
        {
            get => _currentSize;
            set
            {
                _currentSize = value;
                OnPropertyChanged(nameof(CurrentSize));
                _viewModel.StyleCurrentSizeChanged();
            }
        }

        /// <summary>
        /// Gets or sets the opacity, from 0 to 255.
        /// </summary>
        public double CurrentOpacity
        {
            get => _currentOpacity;
            set
            {
                _currentOpacity = value;
                OnPropertyChanged(nameof(CurrentOpacity));
                _viewModel.StyleCurrentOpacityChanged(value);
            }
        }

        private bool HasStyle() => _viewModel.CurrentTool != AnnotationToolType.Hand && _viewModel.CurrentTool != AnnotationToolType.Eraser;

        /// <summary>
        /// Opens or closes the parameters panel, or only closes it with <paramref name="onlyClose"/>.
        /// Opening it on a selected annotation snapshots its style for undo.
        /// </summary>
        public void ToggleParameters(bool onlyClose)
        {
            ParametersDisplayed = !onlyClose && !ParametersDisplayed;
            if (ParametersDisplayed && _viewModel.SelectedPath is SKPathContainer path)
            {
                _viewModel.History.SetCurrentStyleChange(new StyleChangeHistory(path.Id, path.InternalColor, path.ExternalColor, path.BackgroundColor, path.StrokeSize, path.Alpha));
            }
        }

        /// <summary>
        /// Commits the style snapshot of the selected annotation as an undo step if its style changed.
        /// </summary>
        public void SaveStyleChanges()
        {
            _viewModel.History.ConfirmCurrentStyleChange(_viewModel.SelectedPath);
            _viewModel.UndoCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// Sets the given colours (the external and the global one are both the stroke colour) and
        /// applies them to the selected annotation.
        /// </summary>
        public void SelectColors(SKColor? internalColor, SKColor? externalColor, SKColor? globalColor, SKColor? textBackgroundColor)
        {
            CurrentInternalColor = internalColor ?? CurrentInternalColor;
            CurrentColor = globalColor ?? externalColor ?? CurrentColor;
            CurrentTextBackgroundColor = textBackgroundColor ?? CurrentTextBackgroundColor;
            OnPropertyChanged(string.Empty);
            _viewModel.StyleCurrentColorChanged(internalColor, externalColor, globalColor, textBackgroundColor);
        }

        /// <summary>
        /// Shows the style of the annotation just selected.
        /// </summary>
        public void UpdateCurrentStyle(SKColor internalColor, SKColor externalColor, SKColor backgroundColor, byte alpha, float strokeSize, AnnotationToolType tool)
        {
            CurrentColor = tool.IsDefaultShapeSolid() ? internalColor : externalColor;
            CurrentInternalColor = tool.IsClosedShape() ? internalColor : CurrentInternalColor;
            CurrentTextBackgroundColor = tool.IsTextTool() ? backgroundColor : CurrentTextBackgroundColor;
            _currentOpacity = alpha;
            _currentSize = strokeSize / (StyleParameters.Density * (tool.IsTextTool() ? TextSizeRatio : 1));
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Each tool starts opaque.
        /// </summary>
        public void SetDefaultStyleForTool(AnnotationToolType tool)
        {
            CurrentOpacity = MaxOpacity;
            OnPropertyChanged(nameof(DoubleColorsEnabled));
        }

        /// <summary>
        /// Inside colour of a new annotation of this tool: the colour for text, the inside colour
        /// for closed shapes, none for strokes.
        /// </summary>
        public SKColor GetCurrentInternalColor(bool forSelection, AnnotationToolType tool)
        {
            return tool.IsDefaultShapeSolid() ? CurrentColor : tool.IsClosedShape() ? CurrentInternalColor : SKColors.Transparent;
        }

        /// <summary>
        /// Stroke colour of a new annotation of this tool: none for text.
        /// </summary>
        public SKColor GetCurrentExternalColor(bool forSelection, AnnotationToolType tool)
        {
            return tool.IsDefaultShapeSolid() ? SKColors.Transparent : CurrentColor;
        }

        /// <summary>
        /// Stroke size in canvas pixels; for text, the text size.
        /// </summary>
        public float GetCurrentSizeForTool(AnnotationToolType tool)
        {
            return CurrentSize * StyleParameters.Density * (tool.IsTextTool() ? TextSizeRatio : 1);
        }

        /// <summary>
        /// Half the stroke: a stroke must start this far inside the image.
        /// </summary>
        public float GetDeltaFromPencilSize() => GetCurrentSizeForTool(AnnotationToolType.Pencil) / 2;

        public SKPaint GetCurrentDrawPaint(AnnotationToolType tool)
        {
            float size = GetCurrentSizeForTool(tool);
            return new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                StrokeWidth = size,
                TextSize = size,
                Typeface = SkiaPaintFactory.GetDefaultTypeface(false, false)
            };
        }
    }
}
