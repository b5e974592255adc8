/*
 * Backs a XAML content view; its constructor only builds the controls declared in the markup.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.FormTabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientReserveTabView : ContentView
    {
        public ClientReserveTabView()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
