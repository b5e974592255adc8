/*
 * Code-behind for a Xamarin.Forms view whose layout is XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Synthese
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyntheseTabView : ContentView
    {
        public SyntheseTabView()
        {
            // Builds the controls declared in XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
