/*
 * Code-behind for a XAML field template, compiled ahead of time, that loads its markup in the
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Localisation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocalisationFieldTemplate : FieldTemplateBase
    {
        public LocalisationFieldTemplate()
        {
            InitializeComponent();
        }
    }
}
