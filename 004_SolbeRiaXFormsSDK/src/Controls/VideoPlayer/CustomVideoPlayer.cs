/*
 * Extends the library VideoPlayer with a bindable HasFailed flag, plain Completion and VideoWidth
 * properties that raise change notifications, and a way to reload the current source.
 */
using Octane.Xamarin.Forms.VideoPlayer;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.VideoPlayer
{
    public class CustomVideoPlayer : Octane.Xamarin.Forms.VideoPlayer.VideoPlayer
    {

        public static readonly BindableProperty HasFailedProperty = BindableProperty.Create(nameof(HasFailed), typeof(bool), typeof(CustomVideoPlayer), default(bool));
        public bool HasFailed
        {
            get { return (bool)GetValue(HasFailedProperty); }
            set { SetValue(HasFailedProperty, value); }
        }

        private double _completion;

        /// <summary>
        /// Notifies on every set, even when the value is unchanged. The constructor starts it at 0.
        /// </summary>
        public double Completion {
            get {
                return _completion;
            }
            set {
                _completion = value;
                this.OnPropertyChanged(nameof(Completion));
            }
        }
        
        private double _videoWidth;

        public double VideoWidth {
            get {
                return _videoWidth;
            }
            set {
                _videoWidth = value;
                this.OnPropertyChanged(nameof(VideoWidth));
            }
        }

        public CustomVideoPlayer()
        {
            Completion = 0;
        }
        
        /// <summary>
        /// Assigns null first, so restoring the same source is a real change to the property rather
        /// than a repeat of its current value.
        /// </summary>
        public void ReloadVideo()
        {
            var source = this.Source;
            this.Source = null;
            this.Source = source;
        }

    }
}
