/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time; this
 * part only loads that markup.
 */
using BatMobile.SDK.Loc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BatMobile.SDK.Controls;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;


namespace BatMobile.Site.Obvobex.Vente
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VenteTabView : ContentView
    {
        public VenteTabView()
        {
            // Builds the elements declared in XAML, so named elements are unset until this call
            // runs.
            InitializeComponent();
        }
    }
}
