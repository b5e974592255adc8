/*
 * Builds a compiled-XAML popup bound to the given view model, then applies field templates.
 */
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.ReservesList.BulkEdition
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservesBulkEditionPopup : TemplatedPopupPage
    {
        public ReservesBulkEditionPopup(ReservesBulkEditionPopupViewModel vm)
        {
            BindingContext = vm;
            InitializeComponent();
            // Runs after InitializeComponent, so the elements declared in XAML already exist.
            SetFieldsTemplates();
        }
    }
}
