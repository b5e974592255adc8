/*
 * A resource dictionary compiled from its paired XAML markup, which fills it with resources when
 * it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BatMobile.SDK.Controls;

using BatMobile.SDK.Utils;

using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;

using Xamarin.Forms.PancakeView;

namespace BatMobile.Site.Obvobex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabStyles : ResourceDictionary
    {
        public TabStyles()
        {
            // Loads the entries declared in the XAML; without this call the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
