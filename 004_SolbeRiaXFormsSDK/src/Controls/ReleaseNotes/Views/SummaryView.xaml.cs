/*
 * Shows a release-notes summary with a video player, a scroll view and a swipe-hint animation. The
 * constructor subscribes to connectivity changes through a weak handler, and Dispose unsubscribes
 * and clears the content. When the connection changes and the bound model shows video, the video
 * is reloaded on the UI thread.
 */
using System;
using System.IO;
using System.Reflection;
using SolbeRia.XForms.SDK.Controls.Interactive;
using SolbeRia.XForms.SDK.Controls.VideoPlayer;
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryView : DisposableView
    {
        /// <summary>
        /// Lets the scroll reset in OnScrollViewScrolled run only once per instance.
        /// </summary>
        bool _isFirstShow = true;
        /// <summary>
        /// Kept in a field so Dispose can detach the same Handler delegate that the constructor
        /// attached.
        /// </summary>
        readonly WeakEventHandler<ConnectionChangedEventArgs> _connectionHelperConnectionChangedHandler;
        public event EventHandler<SwipeEventArgs> SwipeChanged;

        public SummaryView()
        {
            _connectionHelperConnectionChangedHandler = new WeakEventHandler<ConnectionChangedEventArgs>(ConnectionHelper_ConnectionChanged);
            ServicesManager.ConnectivityService.ConnectionChanged += _connectionHelperConnectionChangedHandler.Handler;
            InitializeComponent();
            // Read from this assembly's embedded resources as the swipe-hint animation source.
            Stream stream = typeof(SummaryView).GetTypeInfo().Assembly.GetManifestResourceStream("SolbeRia.XForms.SDK.Resources.swipe_left.json");
            swipeAnimation.Animation = stream;
        }

        void ConnectionHelper_ConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            var vm = BindingContext as ReleaseViewModel;
            if (vm != null && vm.VideoVisible)
            {
                // The connectivity event may be raised off the UI thread, so the player is
                // reloaded on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    videoPlayer.ReloadVideo();
                });
            }
        }

        void OnScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
            var vm = BindingContext as ReleaseSummaryViewModel;
            if (vm != null && _isFirstShow == true && vm.VideoVisible)
            {
                // Jumps back to the top without animation, only on the first scroll while video is
                // visible.
                scrollView.ScrollToAsync(0, 0, false);
                _isFirstShow = false;
            }
        }

        void OnScrollViewSwipeChanged(object sender, SwipeEventArgs e)
        {
            // Passes the original sender on unchanged, so subscribers see the scroll view rather
            // than this view.
            SwipeChanged?.Invoke(sender, e);
        }

        public override void Dispose()
        {
            // Uses the same handler instance so the subscription is actually removed.
            ServicesManager.ConnectivityService.ConnectionChanged -= _connectionHelperConnectionChangedHandler.Handler;
            videoPlayer = null;
            Content = null;
            ControlTemplate = null;
        }
    }
}
