using System;
using System.Globalization;
using SkiaSharp;
using SolbeRia.Annotations.Style;
using SolbeRia.Annotations.Utils;
using SolbeRia.Annotations.Wording;

namespace SolbeRia.Annotations.Horodatage
{
    /// <summary>
    /// The time stamp: the date and time it was switched on, written in the bottom right corner
    /// of the image in <see cref="AnnotationsViewModelBase.HorodatageFormat"/>.
    /// </summary>
    public class HorodatageViewModel : NotificationObject
    {
        /// <summary>
        /// Text size of the time stamp, in dp.
        /// </summary>
        public const float DefaultTextSize = 16;

        private readonly AnnotationsViewModelBase _viewModel;
        private bool _isHorodatageActivated;
        private DateTime _date;
        private float _textSize;

        public HorodatageViewModel(AnnotationsViewModelBase viewModel)
        {
            _viewModel = viewModel;
            ActivateHorodatageCommand = new MutexCommand(ToggleHorodatage, () => _viewModel.CanHorodatage);
        }

        public MutexCommand ActivateHorodatageCommand { get; }

        public bool IsHorodatageActivated
        {
            get => _isHorodatageActivated;
            private set
            {
                _isHorodatageActivated = value;
                OnPropertyChanged(nameof(IsHorodatageActivated));
            }
        }

        /// <summary>
        /// Gets the rect the image is drawn in on the canvas.
        /// </summary>
        public SKRect DrawingRect { get; private set; }

        public string Text => _date.ToString(_viewModel.HorodatageFormat, Wordings.Culture ?? CultureInfo.CurrentCulture);

        private void ToggleHorodatage()
        {
            IsHorodatageActivated = !IsHorodatageActivated;
            _date = DateTime.Now;
            _textSize = DefaultTextSize * StyleParameters.Density;
            _viewModel.ValidateCommand?.ChangeCanExecute();
            _viewModel.CompletedCanvasHelper.InvalidateCanvas();
        }

        /// <summary>
        /// Scales the text with the image when the layout changes.
        /// </summary>
        public void SetTextSizeScale(float scale) => _textSize *= scale;

        public void UpdateHorodatage(SKRect drawingRect) => DrawingRect = drawingRect;

        /// <summary>
        /// Records the drawing rect and draws the time stamp in it when switched on.
        /// </summary>
        public void UpdateHorodatage(SKRect drawingRect, SKCanvas canvas)
        {
            DrawingRect = drawingRect;
            if (IsHorodatageActivated)
            {
                Draw(canvas, drawingRect, 1);
            }
        }

        /// <summary>
        /// Draws the time stamp, white on a dark band, in the bottom right corner of the rect,
        /// with the text size scaled by <paramref name="scale"/>.
        /// </summary>
        public void Draw(SKCanvas canvas, SKRect rect, float scale)
        {
            using (SKPaint paint = new SKPaint { TextSize = _textSize * scale, IsAntialias = true, TextAlign = SKTextAlign.Right })
            {
                string text = Text;
                float margin = paint.TextSize / 2;
                paint.Color = SKColors.Black.WithAlpha(128);
                canvas.DrawRect(rect.Right - paint.MeasureText(text) - 2 * margin, rect.Bottom - paint.FontSpacing - margin, paint.MeasureText(text) + 2 * margin, paint.FontSpacing + margin, paint);
                paint.Color = SKColors.White;
                canvas.DrawText(text, rect.Right - margin, rect.Bottom - margin, paint);
            }
        }
    }
}
