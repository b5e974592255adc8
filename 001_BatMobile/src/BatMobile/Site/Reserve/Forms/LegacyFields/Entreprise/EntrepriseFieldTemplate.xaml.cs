/*
 * Code-behind for a XAML field template whose constructor only loads the compiled XAML layout
 * through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntrepriseFieldTemplate : FieldTemplateBase
    {
        public EntrepriseFieldTemplate()
        {
            InitializeComponent();
        }
    }
}
