/*
 * Extends the library video player with a failure flag that bindings can read and write, plus
 * completion and video-width values that raise change notifications. It also adds a way to restart
 * the current video by resetting its source.
 */
using Octane.Xamarin.Forms.VideoPlayer;
using Xamarin.Forms;

namespace BatMobile.Skeleton.ReleaseNotes
{
    public class CustomVideoPlayer : VideoPlayer
    {
        /// <summary>
        /// Defaults to false; the two-way mode lets a bound view model see a failure that the
        /// control itself sets.
        /// </summary>
        public static readonly BindableProperty HasFailedProperty =
            BindableProperty.Create("HasFailed", typeof(bool), typeof(CustomVideoPlayer), false,
                BindingMode.TwoWay, null, null, null, null, null);

        private double _completion;
        private double _videoWidth;

        public bool HasFailed
        {
            get => (bool) GetValue(HasFailedProperty);
            set => SetValue(HasFailedProperty, value);
        }
        /// <summary>
        /// Completion and VideoWidth are plain fields, not bindable properties; each assignment
        /// raises a change notification, even when the value is the same.
        /// </summary>
        public double Completion
        {
            get => _completion;
            set
            {
                _completion = value;
                OnPropertyChanged(nameof(Completion));
            }
        }
        public double VideoWidth
        {
            get => _videoWidth;
            set
            {
                _videoWidth = value;
                OnPropertyChanged(nameof(VideoWidth));
            }
        }

        public CustomVideoPlayer()
        {
            Completion = 0;
        }

        public void ReloadVideo()
        {
            var source = Source;

            // Clearing Source first makes restoring the same source a real change, so the player
            // loads it again.
            Source = null;
            Source = source;
        }
    }
}
