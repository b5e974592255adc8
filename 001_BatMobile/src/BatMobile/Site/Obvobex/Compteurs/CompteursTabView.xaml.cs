/*
 * Code-behind for a Xamarin.Forms view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Compteurs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompteursTabView : ContentView
    {
        public CompteursTabView ()
        {
            // Builds the XAML-defined content; named child elements are null until this runs.
            InitializeComponent ();
        }
    }
}
