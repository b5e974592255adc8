/*
 * Popup page that shows a carousel bound to a DemoViewModel, forwards swipe gestures to the
 * carousel's command, keeps the back button from acting, and tears down its visual tree when it
 * disappears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Controls.Carousel;

namespace BatMobile.Demo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DemoPopup : TemplatedPopupPage
    {
        public DemoPopup(DemoViewModel vm)
        {
            // Set before InitializeComponent so bindings built from the XAML resolve against the
            // view model as they are created.
            BindingContext = vm;
            InitializeComponent();
        }

        void DemoPage_SwipeChanged(object sender, SolbeRia.XForms.SDK.Controls.Interactive.SwipeEventArgs e)
        {
            // The null-conditional skips the call when the carousel has no command bound.
            carouselView.SwipCommand?.Execute(e.Direction);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the back button does nothing
            // here.
            return true;
        }

        protected override void OnDisappearing()
        {
            // Detach templates and content, then dispose the carousel, to release the visual tree
            // once the popup closes.
            ControlTemplate = null;
            Content = null;
            carouselView.Dispose();
            carouselView.Content = null;
            carouselView.ControlTemplate = null;
            carouselView = null;
    
            base.OnDisappearing();
        }
    }
}
