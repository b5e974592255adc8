// Replaces Octane.Xamarin.Forms.VideoPlayer's VideoPlayer (package Octane.Xamarin.Forms.VideoPlayer): the player's settings and its source; no platform plays it here.
using System;
using System.Reflection;
using Octane.Xamarin.Forms.VideoPlayer.Constants;
using Xamarin.Forms;

namespace Octane.Xamarin.Forms.VideoPlayer.Constants
{
    public enum FillMode { ResizeAspect, ResizeAspectFill, Resize }
}

namespace Octane.Xamarin.Forms.VideoPlayer
{
    public abstract class VideoSource
    {
        public static VideoSource FromUri(string uri) => FromUri(new Uri(uri));

        public static VideoSource FromUri(Uri uri) => new UriVideoSource { Uri = uri };

        public static VideoSource FromResource(string resource, Assembly assembly) => new ResourceVideoSource { Path = resource, Assembly = assembly };
    }

    public sealed class UriVideoSource : VideoSource
    {
        public Uri Uri { get; set; }
    }

    public sealed class ResourceVideoSource : VideoSource
    {
        public string Path { get; set; }
        public Assembly Assembly { get; set; }
    }

    public class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer));
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), true);
        public static readonly BindableProperty RepeatProperty = BindableProperty.Create(nameof(Repeat), typeof(bool), typeof(VideoPlayer), false);
        public static readonly BindableProperty DisplayControlsProperty = BindableProperty.Create(nameof(DisplayControls), typeof(bool), typeof(VideoPlayer), true);
        public static readonly BindableProperty FillModeProperty = BindableProperty.Create(nameof(FillMode), typeof(FillMode), typeof(VideoPlayer), FillMode.ResizeAspect);
        public static readonly BindableProperty VolumeProperty = BindableProperty.Create(nameof(Volume), typeof(int), typeof(VideoPlayer), 100);
        public static readonly BindableProperty TimeElapsedIntervalProperty = BindableProperty.Create(nameof(TimeElapsedInterval), typeof(int), typeof(VideoPlayer), 0);
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(VideoPlayer), false);

        public VideoSource Source { get => (VideoSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
        public bool Repeat { get => (bool)GetValue(RepeatProperty); set => SetValue(RepeatProperty, value); }
        public bool DisplayControls { get => (bool)GetValue(DisplayControlsProperty); set => SetValue(DisplayControlsProperty, value); }
        public FillMode FillMode { get => (FillMode)GetValue(FillModeProperty); set => SetValue(FillModeProperty, value); }
        public int Volume { get => (int)GetValue(VolumeProperty); set => SetValue(VolumeProperty, value); }
        public int TimeElapsedInterval { get => (int)GetValue(TimeElapsedIntervalProperty); set => SetValue(TimeElapsedIntervalProperty, value); }
        /// <summary>Set by the platform while the source loads.</summary>
        public bool IsLoading { get => (bool)GetValue(IsLoadingProperty); set => SetValue(IsLoadingProperty, value); }
    }
}
