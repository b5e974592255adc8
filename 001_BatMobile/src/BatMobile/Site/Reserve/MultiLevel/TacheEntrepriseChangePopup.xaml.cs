/*
 * Compiled-XAML popup whose controls bind to the view model given to its constructor.
 */
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.MultiLevel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TacheEntrepriseChangePopup
    {
        public TacheEntrepriseChangePopup(TacheEntrepriseChangeViewModel viewModel)
        {
            // Set before InitializeComponent so that the XAML bindings find this context as they
            // are created.
            BindingContext = viewModel;
            InitializeComponent();
        }
    }
}
