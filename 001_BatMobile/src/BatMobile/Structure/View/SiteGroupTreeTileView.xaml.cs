/*
 * Code-behind of a rounded-button tile whose XAML is compiled at build time; the constructor just
 * loads that markup.
 */
using BatMobile.Site.Flags;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Structure.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiteGroupTreeTileView : RoundedButton
    {
        public SiteGroupTreeTileView()
        {
            InitializeComponent();
        }
    }
}
