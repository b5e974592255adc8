/*
 * Code-behind for a field template whose XAML is compiled at build time. The constructor builds
 * the markup's visual tree through InitializeComponent.
 */
using Xamarin.Forms;
using BatMobile.SDK.Controls;
using Xamarin.Forms.Xaml;
using FilterableComboBox = BatMobile.SDK.Controls.FilterableComboBox;

namespace BatMobile.Site.Reserve.Forms.CoreFields
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StringListFieldTemplate : FieldTemplateBase
    {
        public StringListFieldTemplate()
        {
            InitializeComponent();
        }
    }
}
