/*
 * Keeps a release-notes view in step with its bound ReleaseViewModel: when connectivity changes
 * while a video is visible, the video player reloads, and the first scroll while a video is
 * visible jumps back to the top. Swipes from the scroll view are passed on through SwipeChanged.
 * The connectivity subscription is set up in the constructor and removed in Dispose.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Interactive;
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleaseView : DisposableView
    {
        #region attributes

        /// <summary>
        /// Cleared by the first scroll that happens while a video is visible, so the reset to the
        /// top runs only once.
        /// </summary>
        private bool _isFirstShow = true;

        private WeakEventHandler<ConnectionChangedEventArgs> _connectionHelperConnectionChangedHandler;

        #endregion

        public event EventHandler<SwipeEventArgs> SwipeChanged;

        public ReleaseView()
        {
            _connectionHelperConnectionChangedHandler = new WeakEventHandler<ConnectionChangedEventArgs>(ConnectionHelper_ConnectionChanged);
            ServicesManager.ConnectivityService.ConnectionChanged += _connectionHelperConnectionChangedHandler.Handler;
            InitializeComponent();
        }

        private void ConnectionHelper_ConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            if(BindingContext is ReleaseViewModel vM && vM.VideoVisible)
            {
                // The player is a UI element, so the reload is queued on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    videoPlayer.ReloadVideo();
                });
            }
        }

        private void OnScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
            if(BindingContext is ReleaseViewModel vm && _isFirstShow && vm.VideoVisible)
            {
                // Jumps to offset 0,0 with no animation.
                scrollView.ScrollToAsync(0, 0, false);
                _isFirstShow = false;
            }
        }

        private void OnScrollViewSwipeChanged(object sender, SwipeEventArgs e)
        {
            SwipeChanged?.Invoke(sender, e);
        }

        public override void Dispose()
        {
            // Removal uses the same Handler delegate that the constructor added, so the
            // subscription matches and is dropped.
            ServicesManager.ConnectivityService.ConnectionChanged -= _connectionHelperConnectionChangedHandler.Handler;

            videoPlayer = null;
            Content = null;
            ControlTemplate = null;
        }
    }
}
