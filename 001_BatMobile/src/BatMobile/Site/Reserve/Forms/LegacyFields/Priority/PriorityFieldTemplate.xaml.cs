/*
 * Code-behind for a XAML-compiled field template whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BatMobile.Site.Reserve.Forms.LegacyFields.Priority
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PriorityFieldTemplate : FieldTemplateBase
    {
        public PriorityFieldTemplate()
        {
            // Builds the controls declared in the XAML; without this call the template stays
            // empty.
            InitializeComponent();
        }
    }
}
