using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using SolbeRia.Annotations.Helpers;
using SolbeRia.Annotations.History;
using SolbeRia.Annotations.Style;
using SolbeRia.Annotations.Tools;
using SolbeRia.Annotations.Utils;

namespace SolbeRia.Annotations.CropRotate
{
    /// <summary>
    /// Crop and rotate mode: the crop canvas shows the image and its annotations turned by
    /// <see cref="CurrentRotation"/>, with a frame whose corners and inside are dragged. Leaving the
    /// mode applies the turn and the crop to the image; the annotations follow.
    /// </summary>
    public class CropRotateViewModel : NotificationObject
    {
        /// <summary>
        /// Distance (in dp) within which a finger grabs a corner of the frame.
        /// </summary>
        public const float CornerTolerance = 30;

        private readonly AnnotationsViewModelBase _viewModel;
        private bool _isCropRotateModeActivated;
        private SKRect _cropRect;
        private SKRect _previewRect;
        private SKMatrix _previewMatrix = SKMatrix.Identity;
        private SKRect _appliedCropRect;
        private SKPoint? _cropCenter;
        private long? _touchId;
        private int _corner;
        private SKPoint _lastPoint;

        public CropRotateViewModel(AnnotationsViewModelBase viewModel, AnnotationsSkiaCanvasHelper cropCanvasHelper)
        {
            _viewModel = viewModel;
            CropCanvasHelper = cropCanvasHelper;
            ToggleCropRotateModeCommand = new MutexCommand(ToggleCropRotateMode, () => _viewModel.CanCrop || _viewModel.CanRotate);
            ActivateCropCommand = new MutexCommand(ToggleCropRotateMode, () => _viewModel.CanCrop && !IsCropRotateModeActivated);
            RotateCommand = new MutexCommand(Rotate, () => _viewModel.CanRotate && IsCropRotateModeActivated);
        }

        public AnnotationsSkiaCanvasHelper CropCanvasHelper { get; }

        /// <summary>
        /// Gets the command entering the mode, or leaving it and applying it.
        /// </summary>
        public MutexCommand ToggleCropRotateModeCommand { get; }

        /// <summary>
        /// Gets the command entering the mode.
        /// </summary>
        public MutexCommand ActivateCropCommand { get; }

        /// <summary>
        /// Gets the command turning the preview a quarter turn clockwise.
        /// </summary>
        public MutexCommand RotateCommand { get; }

        public Rotation CurrentRotation { get; private set; }

        public bool IsCropRotateModeActivated
        {
            get => _isCropRotateModeActivated;
            private set
            {
                _isCropRotateModeActivated = value;
                OnPropertyChanged(nameof(IsCropRotateModeActivated));
                ActivateCropCommand.ChangeCanExecute();
                RotateCommand.ChangeCanExecute();
                _viewModel.ResetGlobalMatrixCommand?.ChangeCanExecute();
                _viewModel.OnPropertyChanged(nameof(AnnotationsViewModelBase.SecondaryActionsBarVisible));
            }
        }

        /// <summary>
        /// A new image starts unturned, with the frame around all of it.
        /// </summary>
        public void InitOriginalImage(SKBitmap image)
        {
            CurrentRotation = Rotation.ROTATION0;
            _cropRect = SKRect.Empty;
        }

        /// <summary>
        /// The frame will first be half the image, centred on this point of the image (in image pixels).
        /// </summary>
        public void InitCropCenteredPoint(SKPoint point) => _cropCenter = point;

        /// <summary>
        /// Gets the frame on the crop canvas.
        /// </summary>
        public SKRect GetDrawingRect() => _cropRect;

        /// <summary>
        /// Gets the frame of the last applied crop, which the annotations are placed around, once.
        /// </summary>
        public SKRect GetAndResetCropRect()
        {
            SKRect rect = _appliedCropRect;
            _appliedCropRect = SKRect.Empty;
            return rect;
        }

        /// <summary>
        /// Out of the mode, the image shown is never turned.
        /// </summary>
        public void ResetRotation()
        {
            if (!IsCropRotateModeActivated)
            {
                CurrentRotation = Rotation.ROTATION0;
            }
        }

        public void ToggleCropRotateMode()
        {
            if (IsCropRotateModeActivated)
            {
                ApplyCropRotate();
                IsCropRotateModeActivated = false;
            }
            else
            {
                _viewModel.ResetToCleanBoard();
                _viewModel.ResetGlobalMatrixCommand.Execute(null);
                _cropRect = SKRect.Empty;
                IsCropRotateModeActivated = true;
            }
            CropCanvasHelper.InvalidateCanvas();
            _viewModel.MaskCanvasHelper.InvalidateCanvas();
        }

        private void Rotate()
        {
            CurrentRotation = (Rotation)(((int)CurrentRotation + 1) % 4);
            _cropRect = SKRect.Empty;
            CropCanvasHelper.InvalidateCanvas();
        }

        /// <summary>
        /// Turns and crops the image as previewed; the annotations are carried into the preview,
        /// then placed from the frame onto the new image by the next layout.
        /// </summary>
        private void ApplyCropRotate()
        {
            SKBitmap image = _viewModel.ImageContainer.Image;
            if (_previewRect.IsEmpty || (CurrentRotation == Rotation.ROTATION0 && _cropRect == _previewRect))
            {
                return;
            }

            SKBitmap rotated = CropRotateHelper.RotateBitmap(image, CurrentRotation);
            float k = rotated.Width / _previewRect.Width;
            SKRectI area = SKRectI.Round(new SKRect((_cropRect.Left - _previewRect.Left) * k, (_cropRect.Top - _previewRect.Top) * k, (_cropRect.Right - _previewRect.Left) * k, (_cropRect.Bottom - _previewRect.Top) * k));
            area.Intersect(new SKRectI(0, 0, rotated.Width, rotated.Height));
            SKBitmap cropped = new SKBitmap(area.Width, area.Height, rotated.ColorType, rotated.AlphaType);
            using (SKCanvas canvas = new SKCanvas(cropped))
            {
                canvas.DrawBitmap(rotated, area, new SKRect(0, 0, area.Width, area.Height));
            }

            List<SKPathContainer> paths = _viewModel.GetCompletedPaths();
            _viewModel.History.Add(new ImageChangeHistory(image, paths));
            SKPoint unit = _previewMatrix.MapVector(1, 0);
            float scale = new Vector(unit.X, unit.Y).Length();
            foreach (SKPathContainer path in paths)
            {
                path.SetMatrix(path.Matrix.PostConcat(_previewMatrix));
                path.StrokeSize *= scale;
                path.Paint.TextSize *= scale;
                path.CurrentAngle += (float)ManipulationHelper.DegreeToRad(CurrentRotation.GetAngleFromRotation());
            }

            _viewModel.ImageContainer.Image = cropped;
            _viewModel.SetOriginalImage(cropped);
            _viewModel.isCropped |= area.Width != rotated.Width || area.Height != rotated.Height;
            _viewModel.isRotatedInCropMode |= CurrentRotation != Rotation.ROTATION0;
            rotated.Dispose();
            _appliedCropRect = _cropRect;
            _viewModel.NeedUpdateAfterCrop();
            _viewModel.UndoCommand?.ChangeCanExecute();
            _viewModel.ValidateCommand?.ChangeCanExecute();
            _viewModel.BackgroundCanvasHelper.InvalidateCanvas();
        }

        /// <summary>
        /// In the mode, draws the turned image fitted in the canvas, its annotations and the frame.
        /// </summary>
        public void OnCanvasCropViewPaintSurface(SKSurface surface, SKImageInfo info)
        {
            SKCanvas canvas = surface.Canvas;
            canvas.Clear();
            SKBitmap image = _viewModel.ImageContainer.Image;
            SKRect drawingRect = _viewModel.GetDrawingRect();
            if (!IsCropRotateModeActivated || image == null || drawingRect.IsEmpty)
            {
                return;
            }

            bool swap = CurrentRotation == Rotation.ROTATION90 || CurrentRotation == Rotation.ROTATION270;
            _previewRect = BitmapHelper.GetUniformRect(swap ? image.Height : image.Width, swap ? image.Width : image.Height, info.Rect);
            float scale = _previewRect.Width / (swap ? drawingRect.Height : drawingRect.Width);
            _previewMatrix = SKMatrix.CreateTranslation(-drawingRect.MidX, -drawingRect.MidY)
                .PostConcat(SKMatrix.CreateRotationDegrees(CurrentRotation.GetAngleFromRotation()))
                .PostConcat(SKMatrix.CreateScale(scale, scale))
                .PostConcat(SKMatrix.CreateTranslation(_previewRect.MidX, _previewRect.MidY));
            if (_cropRect.IsEmpty)
            {
                _cropRect = _previewRect;
                if (_cropCenter is SKPoint center)
                {
                    float k = _previewRect.Width / image.Width;
                    _cropRect = SKRect.Create(_previewRect.Left + center.X * k - _previewRect.Width / 4, _previewRect.Top + center.Y * k - _previewRect.Height / 4, _previewRect.Width / 2, _previewRect.Height / 2);
                    _cropRect.Intersect(_previewRect);
                    _cropCenter = null;
                }
                _viewModel.MaskCanvasHelper.InvalidateCanvas();
            }

            canvas.Save();
            canvas.Concat(ref _previewMatrix);
            canvas.DrawBitmap(image, drawingRect);
            canvas.Restore();
            List<SKPathContainer> paths = _viewModel.GetCompletedPaths();
            _viewModel.DrawCompletedPathOnCanvas(paths, canvas, paths.ToDictionary(p => p.Id, p => p.Matrix.PostConcat(_previewMatrix)));
            using (SKPaint paint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.White, StrokeWidth = 2 * StyleParameters.Density })
            {
                canvas.DrawRect(_cropRect, paint);
            }
        }

        /// <summary>
        /// One finger drags the corner it lands near, else moves the frame, which stays on the image.
        /// </summary>
        public void ManageTouch(long touchId, TouchType touchType, SKPoint location)
        {
            SKPoint point = CropCanvasHelper.ConvertToPixel(location);
            if (touchType == TouchType.Pressed && _touchId == null && _viewModel.CanCrop)
            {
                _touchId = touchId;
                _lastPoint = point;
                SKPoint[] corners = { new SKPoint(_cropRect.Left, _cropRect.Top), new SKPoint(_cropRect.Right, _cropRect.Top), new SKPoint(_cropRect.Right, _cropRect.Bottom), new SKPoint(_cropRect.Left, _cropRect.Bottom) };
                _corner = Array.FindIndex(corners, c => SKPoint.Distance(c, point) <= CornerTolerance * StyleParameters.Density);
            }
            else if (touchType == TouchType.Moved && _touchId == touchId)
            {
                SKRect rect = _cropRect;
                float dx = point.X - _lastPoint.X;
                float dy = point.Y - _lastPoint.Y;
                if (_corner < 0)
                {
                    rect.Offset(dx, dy);
                }
                else
                {
                    // Corners go clockwise from the top left one.
                    if (_corner == 0 || _corner == 3) rect.Left += dx; else rect.Right += dx;
                    if (_corner < 2) rect.Top += dy; else rect.Bottom += dy;
                }

                float minSize = 2 * CornerTolerance * StyleParameters.Density;
                if (_previewRect.Contains(rect) && rect.Width >= minSize && rect.Height >= minSize)
                {
                    _cropRect = rect;
                    CropCanvasHelper.InvalidateCanvas();
                    _viewModel.MaskCanvasHelper.InvalidateCanvas();
                }
                _lastPoint = point;
            }
            else if (touchType == TouchType.Released && _touchId == touchId)
            {
                _touchId = null;
            }
        }
    }
}
