/*
 * Code-behind for a XAML-defined field template; the XAML is compiled at build time and loaded by
 * the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Forms.CoreFields
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenStringListFieldTemplate : FieldTemplateBase
    {
        public OpenStringListFieldTemplate()
        {
            InitializeComponent();
        }
    }
}
