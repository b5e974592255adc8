/*
 * Hosts a web view in a popup to pick a note and passes the picked data back to the view model
 * through SetResult. The constructor subscribes to the view model's token-change event, and each
 * change tries to load the web app. Loading happens only while the web view has no source yet. The
 * URL carries the refresh token, space, site and language as query parameters.
 */
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using BatMobile.Skeleton;
using Lottie.Forms;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.NoteImport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotePickerPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        WeakEventHandler<System.EventArgs> _onVMTokensChangedHandler;

        /// <summary>
        /// Static and shared by all instances: once any popup has loaded, later popups omit the
        /// site parameter.
        /// </summary>
        static public bool BrowsedToSite { get; set; }
        static public string WebAppUrl => new NoteServerSettings().DefaultHostApi;

        public NotePickerPopup(NotePickerPopupViewModel vm)
        {
            // The wrapper is kept in a field so that OnDisappearing can remove the same Handler
            // delegate.
            _onVMTokensChangedHandler = new WeakEventHandler<System.EventArgs>(OnVMTokensChanged);
            vm.OnTokensChanged += _onVMTokensChangedHandler.Handler;
            BindingContext = vm;
            System.Console.WriteLine(WebAppUrl);
            InitializeComponent();
        }

        void OnVMTokensChanged(object sender, System.EventArgs e)
        {
            LoadWebView();
        }

        void LoadWebView()
        {
            var vm = BindingContext as NotePickerPopupViewModel;
            // A source that is already set blocks reloading on later token changes.
            if (vm != null && webView.Source == null)
            {
                if (vm.HasInternetConnection)
                {
                    webView.RegisterAction(data => { vm.SetResult(data); });

                    var tokenQuery = !string.IsNullOrEmpty(vm.Tokens?.RefreshToken) ? $"&refreshToken={vm.Tokens.RefreshToken}" : string.Empty;
                    var siteQuery = BrowsedToSite ? string.Empty : $"&chantierId={vm.SiteId}";
                    var languageQuery = $"&language={UserConnection.UserLanguage}";
                    var spaceQuery = $"&sourceId={Session.Space.SourceId}";
                    // The flag is set before the URL is assigned, so only this first load includes
                    // chantierId.
                    BrowsedToSite = true;

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        webView.Source = $"{WebAppUrl}?selectionmode=true{tokenQuery}{spaceQuery}{siteQuery}{languageQuery}";
                    });
                }
                else
                {
                    // When offline, the view model is marked not loaded and no source is set.
                    vm.IsLoaded = false;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back button, so it does not close the popup.
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var vm = BindingContext as NotePickerPopupViewModel;
            if (vm != null)
            {
                vm.OnTokensChanged -= _onVMTokensChangedHandler.Handler;
            }
        }
    }
}
