// Replaces Xamarin.CommunityToolkit's CameraView (package Xamarin.CommunityToolkit): the camera's settings; this
// machine has no camera, so the shutter captures nothing and MediaCaptured is not raised.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum CameraOptions
    {
        Default,
        Back,
        Front
    }

    public enum CameraFlashMode
    {
        Off,
        On,
        Auto
    }

    public enum CameraCaptureMode
    {
        Default,
        Photo
    }

    public class MediaCapturedEventArgs : EventArgs
    {
        public ImageSource Image { get; }

        public double Rotation { get; }

        public MediaCapturedEventArgs(ImageSource image, double rotation)
        {
            Image = image;
            Rotation = rotation;
        }
    }

    public class CameraView : ContentView
    {
        public static readonly BindableProperty CameraOptionsProperty = BindableProperty.Create(nameof(CameraOptions), typeof(CameraOptions), typeof(CameraView), CameraOptions.Default);
        public static readonly BindableProperty FlashModeProperty = BindableProperty.Create(nameof(FlashMode), typeof(CameraFlashMode), typeof(CameraView), CameraFlashMode.Off);

        public event EventHandler<MediaCapturedEventArgs> MediaCaptured;

        public CameraOptions CameraOptions { get => (CameraOptions)GetValue(CameraOptionsProperty); set => SetValue(CameraOptionsProperty, value); }
        public CameraFlashMode FlashMode { get => (CameraFlashMode)GetValue(FlashModeProperty); set => SetValue(FlashModeProperty, value); }
        /// <summary>
        /// Unlike the toolkit's, where CaptureMode and Zoom are bindable properties, these are
        /// plain properties, so a binding can't set them.
        /// </summary>
        public CameraCaptureMode CaptureMode { get; set; }
        public double Zoom { get; set; } = 1;

        /// <summary>Takes a picture: with no camera here, nothing is captured.</summary>
        public void Shutter()
        {
        }
    }
}
