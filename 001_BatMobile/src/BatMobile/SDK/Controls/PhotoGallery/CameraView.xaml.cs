/*
 * A popup page shows a live camera preview and returns one captured photo as an encoded image
 * stream. TakePictureAsync pushes a new instance and awaits a TaskCompletionSource. That task is
 * completed by the camera's MediaCaptured event, the cancel command or the back button, after
 * which the popup is closed and the image re-encoded. Flash and front/back choices are properties
 * of this page and reach the toolkit camera through bindings, so a rebuilt camera view starts with
 * the current settings. When the page width changes after the first layout, the camera view is
 * replaced at the new size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;

using SkiaSharp;

using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using BatMobile.SDK.Utils;

namespace BatMobile.SDK.Controls.PhotoGallery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraView : SolbeRia.XForms.SDK.Controls.Popups.PopupPageBase
    {
        /// <summary>
        /// Completed at most once: TrySetResult ignores a second result, so a capture arriving
        /// after cancel, or a cancel after a capture, is dropped.
        /// </summary>
        private readonly TaskCompletionSource<CameraViewResult> _tcs;
        
        /// <summary>
        /// Last allocated size; width stays 0 until the first OnSizeAllocated, which marks the
        /// initial layout.
        /// </summary>
        private double _width;
        private double _height;

        /// <summary>
        /// Swapped out by InitializeNewCameraView; the commands and Zoom act on whichever instance
        /// is current.
        /// </summary>
        private Xamarin.CommunityToolkit.UI.Views.CameraView _cameraView;

        /// <summary>
        /// The list order defines the flash cycle used by ToggleFlashModeCommand: On, then Auto,
        /// then Off, then back to On.
        /// </summary>
        private static readonly List<CameraFlashMode> AvailableFlashModes = new List<CameraFlashMode>()
        {
            CameraFlashMode.On,
            CameraFlashMode.Auto,
            CameraFlashMode.Off
        };

        private CameraFlashMode _flashMode = CameraFlashMode.Off;

        public CameraFlashMode FlashMode
        {
            get => _flashMode;
            set
            {
                _flashMode = value;
                OnPropertyChanged();
            }
        }

        private CameraOptions _cameraMode = CameraOptions.Back;

        public CameraOptions CameraMode
        {
            get => _cameraMode;
            set
            {
                _cameraMode = value;
                OnPropertyChanged();
            }
        }

        public double Zoom
        {
            // Reads as 1 while no camera view exists, and the setter then does nothing.
            get => _cameraView?.Zoom ?? 1;
            set
            {
                if (_cameraView is not null)
                {
                    _cameraView.Zoom = value;
                    OnPropertyChanged();
                }
            }
        }

        private Xamarin.Essentials.DisplayOrientation _displayOrientation;

        public new DisplayOrientation DisplayOrientation
        {
            get => _displayOrientation;
            set
            {
                _displayOrientation = value;
                OnPropertyChanged();
            }
        }

        public Command ShootCommand { get; set; }

        public Command CancelCommand { get; set; }

        public Command ToggleFlashModeCommand { get; set; }

        public Command SwitchCameraModeCommand { get; set; }

        public CameraView() : base()
        {
            _tcs = new TaskCompletionSource<CameraViewResult>();

            ShootCommand = new Command(() => _cameraView.Shutter());
            CancelCommand = new Command(CancelCameraProcess);
            // Example: from Off at index 2, (2 + 1) % 3 = 0 selects On; from On, index 1 selects
            // Auto.
            ToggleFlashModeCommand = new Command(() => FlashMode = AvailableFlashModes.ElementAt((AvailableFlashModes.IndexOf(FlashMode) + 1) % AvailableFlashModes.Count));
            SwitchCameraModeCommand = new Command(() => CameraMode = CameraMode == CameraOptions.Back ? CameraOptions.Front : CameraOptions.Back);

            // Must precede InitializeNewCameraView, which inserts into mainGrid.
            InitializeComponent();

            InitializeNewCameraView();
        }

        private void InitializeNewCameraView(double? width = null, double? height = null)
        {
            // Detaching the handler before removal keeps a discarded view from completing the
            // result.
            if (_cameraView is not null)
            {
                _cameraView.MediaCaptured -= cameraView_MediaCaptured;
                mainGrid.Children.Remove(_cameraView);
            }

            _cameraView = new Xamarin.CommunityToolkit.UI.Views.CameraView();
            _cameraView.CaptureMode = CameraCaptureMode.Photo;

            // Binding to this page means a replacement view picks up the current camera and flash
            // settings.
            _cameraView.SetBinding(Xamarin.CommunityToolkit.UI.Views.CameraView.CameraOptionsProperty, new Binding(nameof(CameraMode), source: this));
            _cameraView.SetBinding(Xamarin.CommunityToolkit.UI.Views.CameraView.FlashModeProperty, new Binding(nameof(FlashMode), source: this));

            _cameraView.MediaCaptured += cameraView_MediaCaptured;

            if (width.HasValue)
            {
                _cameraView.WidthRequest = width.Value;
            }

            if (height.HasValue)
            {
                _cameraView.HeightRequest = height.Value;
            }

            // The view spans the whole 3 by 3 grid; inserting at index 0 places it first in the
            // children, so the other controls draw over the preview.
            Grid.SetColumn(_cameraView, 0);
            Grid.SetRow(_cameraView, 0);
            Grid.SetColumnSpan(_cameraView, 3);
            Grid.SetRowSpan(_cameraView, 3);

            mainGrid.Children.Insert(0, _cameraView);
        }

        private void CancelCameraProcess()
        {
            SetResult(CameraViewResult.Empty);
        }

        private void cameraView_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            SetResult(new(e.Image, e.Rotation));
        }

        private void SetResult(CameraViewResult result)
        {
            // Once a result exists, further captures from this view are ignored.
            _cameraView.MediaCaptured -= cameraView_MediaCaptured;
            _tcs.TrySetResult(result);
        }

        private async Task<CameraViewResult> WaitForNewPictureAsync()
        {
            return await _tcs.Task;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            var oldWidth = _width;

            base.OnSizeAllocated(width, height);

            // Repeated layout passes at the same size do nothing.
            if (width == _width && height == _height)
            {
                return;
            }
            else
            {
                _width = width;
                _height = height;

                // The first allocation only records the size and keeps the view built in the
                // constructor.
                if (oldWidth == 0)
                {
                    return;
                }

                // Only a width change rebuilds. For example, going from 400×800 to 800×400
                // recreates the view with 800 and 400, while a height-only change just updates the
                // stored size.
                if (width != oldWidth)
                {
                    InitializeNewCameraView(width, height);
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            CancelCameraProcess();

            // Returning true consumes the back press; the popup is closed by TakePictureAsync once
            // the result is set.
            return true;
        }

        /// <summary>
        /// Returns null when the user cancels; otherwise the caller gets a new stream of the
        /// re-encoded picture.
        /// </summary>
        public static async Task<Stream> TakePictureAsync()
        {
            var cameraView = new CameraView();

            await DisplayPopupService.Instance.PushPopupAsync(cameraView);

            // Suspends until a photo is captured or the user cancels.
            var cameraResult = await cameraView.WaitForNewPictureAsync();

            await DisplayPopupService.Instance.ClosePopupAsync(cameraView);

            if (cameraResult.Source is not null)
            {                
                // On Android the captured picture is not rotated to the display orientation,
                // so it is rotated here by the reported angle.
                var streamSource = await (cameraResult.Source as StreamImageSource).Stream(new System.Threading.CancellationToken());
                // Once decoded, the bitmap no longer needs the source stream, so it is released
                // right away.
                var bitmap = SKBitmap.Decode(streamSource);
                streamSource.Dispose();

                var rotatedBitmap = Device.RuntimePlatform == Device.Android ? ImageHelper.Rotate(bitmap, cameraResult.Rotation) : bitmap;

                // Rotation can return a different bitmap, and the original is freed only then, so
                // the bitmap still in use is not disposed.
                if (rotatedBitmap != bitmap)
                {
                    bitmap.Dispose();
                }

                var image = SKImage.FromPixels(rotatedBitmap.PeekPixels());
                // Encoding with no arguments uses SkiaSharp's default format.
                var encoded = image.Encode();
                image.Dispose();
                rotatedBitmap.Dispose();

                return encoded.AsStream();
            }

            return null;
        }
    }
}
