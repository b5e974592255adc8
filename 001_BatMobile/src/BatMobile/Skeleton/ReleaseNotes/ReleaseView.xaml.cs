/*
 * Hosts a release view whose video reloads when connectivity changes and which jumps to the top on
 * its first scroll.
 */
using System;
using BatMobile.SDK;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.Carousel;
using BatMobile.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Interactive;
using SolbeRia.XForms.SDK.Services;

namespace BatMobile.Skeleton.ReleaseNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleaseView : DisposableView
    {
        public event EventHandler<SwipeEventArgs> SwipeChanged;
        private bool _isFirstShow = true;

        public ReleaseView()
        {
            // The subscription is made before InitializeComponent and goes through a
            // WeakEventHandler wrapper rather than a direct delegate.
            ApplicationServices.ConnectionHelper.ConnectionChanged += new SolbeRia.XForms.SDK.Utils.WeakEventHandler<ConnectionChangedEventArgs>(ConnectionHelper_ConnectionChanged).Handler;

            InitializeComponent();
        }

        private void ConnectionHelper_ConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            // Does nothing unless the binding context is a ReleaseViewModel.
            var viewModel = this.BindingContext;
            if (viewModel is ReleaseViewModel releaseVM)
            {
                // The reload is queued on the main thread, so this handler returns without waiting
                // for it.
                Device.BeginInvokeOnMainThread(() => releaseVM.ReloadVideo(videoPlayer));
            }
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            ReleaseViewModel vm = this.BindingContext as ReleaseViewModel;
            // If there is no view model or the video is hidden, the flag stays true and the check
            // runs again on the next scroll.
            if(vm != null && _isFirstShow && vm.VideoVisible)
            {
                // The scroll back to the top is neither awaited nor animated.
                this.scrollView.ScrollToAsync(0, 0, false);
                _isFirstShow = false;
            }
        }

        private void scrollView_SwipeChanged(object sender, SwipeEventArgs e) => SwipeChanged?.Invoke(sender, e);

        public override void Dispose()
        {
            // Drops the player, content and template references.
            this.videoPlayer = null;
            this.Content = null;
            this.ControlTemplate = null;
        }
    }
}
