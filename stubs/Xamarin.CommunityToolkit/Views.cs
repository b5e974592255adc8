// Replaces Xamarin.CommunityToolkit's Expander and CameraView (package Xamarin.CommunityToolkit): the expander shows its content while expanded; the camera's picture comes from the platform.
using System;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).Build());
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).Build());
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).Build());
        public static readonly BindableProperty ExpandAnimationEasingProperty = BindableProperty.Create(nameof(ExpandAnimationEasing), typeof(Easing), typeof(Expander));
        public static readonly BindableProperty CollapseAnimationEasingProperty = BindableProperty.Create(nameof(CollapseAnimationEasing), typeof(Easing), typeof(Expander));

        private readonly StackLayout _layout = new StackLayout { Spacing = 0 };
        private readonly TapGestureRecognizer _headerTap = new TapGestureRecognizer();
        private View _content;

        public Expander()
        {
            base.Content = _layout;
            _headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public Easing ExpandAnimationEasing { get => (Easing)GetValue(ExpandAnimationEasingProperty); set => SetValue(ExpandAnimationEasingProperty, value); }
        public Easing CollapseAnimationEasing { get => (Easing)GetValue(CollapseAnimationEasingProperty); set => SetValue(CollapseAnimationEasingProperty, value); }

        /// <summary>The view shown under the header while expanded; made from ContentTemplate when not given.</summary>
        public new View Content
        {
            get => _content;
            set
            {
                _content = value;
                Build();
            }
        }

        /// <summary>Lays the expander out again after its content changed size.</summary>
        public void ForceUpdateSize() => InvalidateLayout();

        private void Build()
        {
            _layout.Children.Clear();
            if (Header != null)
            {
                if (!Header.GestureRecognizers.Contains(_headerTap))
                    Header.GestureRecognizers.Add(_headerTap);
                _layout.Children.Add(Header);
            }
            if (IsExpanded && _content == null && ContentTemplate != null)
                _content = (View)ContentTemplate.CreateContent();
            if (IsExpanded && _content != null)
                _layout.Children.Add(_content);
        }
    }

    public enum CameraOptions { Default, Back, Front, External }

    public enum CameraFlashMode { Off, On, Auto, Torch }

    public enum CameraCaptureMode { Default, Photo, Video }

    public class MediaCapturedEventArgs : EventArgs
    {
        public MediaCapturedEventArgs(ImageSource image, double rotation)
        {
            Image = image;
            Rotation = rotation;
        }

        public ImageSource Image { get; }
        public double Rotation { get; }
    }

    public class CameraView : View
    {
        public static readonly BindableProperty CameraOptionsProperty = BindableProperty.Create(nameof(CameraOptions), typeof(CameraOptions), typeof(CameraView), CameraOptions.Default);
        public static readonly BindableProperty FlashModeProperty = BindableProperty.Create(nameof(FlashMode), typeof(CameraFlashMode), typeof(CameraView), CameraFlashMode.Off);
        public static readonly BindableProperty CaptureModeProperty = BindableProperty.Create(nameof(CaptureMode), typeof(CameraCaptureMode), typeof(CameraView), CameraCaptureMode.Default);
        public static readonly BindableProperty ZoomProperty = BindableProperty.Create(nameof(Zoom), typeof(double), typeof(CameraView), 1d);

        public CameraOptions CameraOptions { get => (CameraOptions)GetValue(CameraOptionsProperty); set => SetValue(CameraOptionsProperty, value); }
        public CameraFlashMode FlashMode { get => (CameraFlashMode)GetValue(FlashModeProperty); set => SetValue(FlashModeProperty, value); }
        public CameraCaptureMode CaptureMode { get => (CameraCaptureMode)GetValue(CaptureModeProperty); set => SetValue(CaptureModeProperty, value); }
        public double Zoom { get => (double)GetValue(ZoomProperty); set => SetValue(ZoomProperty, value); }

        public event EventHandler<MediaCapturedEventArgs> MediaCaptured;

        /// <summary>Raised by Shutter: the platform takes the picture and hands it back through RaiseMediaCaptured.</summary>
        public event EventHandler ShutterClicked;

        public void Shutter() => ShutterClicked?.Invoke(this, EventArgs.Empty);

        /// <summary>What the platform calls with the picture taken.</summary>
        public void RaiseMediaCaptured(MediaCapturedEventArgs args) => MediaCaptured?.Invoke(this, args);
    }
}
