/*
 * Gives the reception export options popup a parameterless constructor that loads its XAML layout,
 * then binds it to a new view model.
 */
using BatMobile.Export.Options;
using BatMobile.Site.Reserve.Export.Options;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BatMobile.Site.Reserve.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservesReceptionExportOptionsPopup : TemplatedPopupPage
	{
        public ReservesReceptionExportOptionsPopup()
        {
            InitializeComponent();
            // Each popup instance gets its own view model, so option state is not shared between
            // popups.
            BindingContext = new ReservesReceptionExportOptionsPopupViewModel();
        }
	}
}
