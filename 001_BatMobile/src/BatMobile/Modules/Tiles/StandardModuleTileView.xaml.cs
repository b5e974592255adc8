/*
 * Backs a Xamarin.Forms view whose layout is declared in XAML compiled at build time; the code
 * only loads that markup.
 */
using BatMobile.SDK.Controls;
using BatMobile.SDK.Utils;
using SolbeRia.Annotations.Utils;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Modules.Tiles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardModuleTileView : ContentView
    {
        public StandardModuleTileView()
        {
            // Builds the children declared in XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
