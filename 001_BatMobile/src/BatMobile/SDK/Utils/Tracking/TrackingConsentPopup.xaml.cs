/*
 * Popup page whose compiled XAML layout binds to the view model passed in.
 */
using BatMobile.SDK.Controls;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Utils.Tracking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrackingConsentPopup : TemplatedPopupPage
    {
        public TrackingConsentPopup(TrackingConsentViewModel vm)
        {
            // Set before loading XAML so its bindings resolve against this view model immediately.
            this.BindingContext = vm;
            this.InitializeComponent();
        }
    }
}
