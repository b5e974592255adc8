/*
 * Code-behind for a compiled-XAML content view whose constructor only builds the layout defined in
 * markup.
 */
using BatMobile.Site.Obvobex.ElementRemis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.ElementRemis {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElementsRemisTabView : ContentView {

        public ElementsRemisTabView() {
            // Without this call the XAML-declared children are never created, so the view stays
            // empty.
            InitializeComponent();
        }

    }

}
