/*
 * Code-behind for a XAML field template deriving from FieldTemplateBase; its constructor just
 * loads the compiled markup.
 */
using BatMobile.Site.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProposedAppointmentTemplate : FieldTemplateBase
    {
        public ProposedAppointmentTemplate()
        {
            // Builds the controls declared in the paired XAML; without it the template stays
            // empty.
            InitializeComponent();
        }
    }
}
