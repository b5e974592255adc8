/*
 * Wraps a video player declared in XAML, exposing a bindable video source and a command that
 * retries playback after a failure.
 */
using Octane.Xamarin.Forms.VideoPlayer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.VideoPlayer
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FullVideoPlayer : ContentView
	{
		public static readonly BindableProperty VideoSourceProperty = BindableProperty.Create(nameof(VideoSource), typeof(VideoSource), typeof(FullVideoPlayer));

		public VideoSource VideoSource
        {
			get => (VideoSource)GetValue(VideoSourceProperty);
			set => SetValue(VideoSourceProperty, value);
		}

		public FullVideoPlayer()
		{
			// The command property raises no change notification, so it is set before
			// InitializeComponent.
			ReloadVideoCommand = new Command(ReloadVideo);

			InitializeComponent();
		}

		public void ReloadVideo()
		{
			// Does nothing unless the player has failed; the failure flag is cleared before
			// reloading.
			if (videoPlayer.HasFailed)
			{
				videoPlayer.HasFailed = false;
				videoPlayer.ReloadVideo();
			}
		}

		public Command ReloadVideoCommand { get; set; }
	}
}
