/*
 * Code-behind for the title field's XAML view, built on FieldTemplateBase. The constructor only
 * loads the compiled XAML through InitializeComponent, so the layout and bindings all live in the
 * markup.
 */
using SolbeRia.Annotations;
using BatMobile.Site.Reserve.Item;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.SDK.Controls;
using Humanizer;
using SolbeRia.PCL.SDK.Observable;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Intitule
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntituleFieldTemplate : FieldTemplateBase
    {
        public IntituleFieldTemplate()
        {
            InitializeComponent();
        }
    }
}
