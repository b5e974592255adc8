/*
 * Popup page whose compiled XAML layout binds to the view model passed in.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Support
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportDownloadPopup : SDK.Controls.PopupPageBase
    {
        public SupportDownloadPopup(SupportDownloadViewModel vm)
        {
            // Set before InitializeComponent so that bindings created while the layout loads
            // already resolve against the view model.
            BindingContext = vm;
            InitializeComponent();
        }
    }
}
