/*
 * Code-behind for a Xamarin.Forms view whose layout comes from XAML compiled at build time.
 */
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Bien
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BienTabView : ContentView
    {
        public BienTabView()
        {
            // Builds the XAML-declared children; elements named in the XAML can be used only after
            // this call.
            InitializeComponent();
        }
    }
}
