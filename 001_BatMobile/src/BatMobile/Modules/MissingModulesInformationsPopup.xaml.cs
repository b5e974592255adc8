/*
 * Shows a missing-modules view model as a popup that closes itself through the shared popup
 * service when its close command runs.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace BatMobile.Modules
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MissingModulesInformationsPopup : TemplatedPopupPage
    {
        public MissingModulesInformationsPopup(MissingModulesInformationViewModel mmivm)
        {
            this.BindingContext = mmivm; 
            // The close command is set before the XAML loads.
            CloseCommand = new MutexAsyncCommand(CloseAsync);
            InitializeComponent();
        }

        private async Task CloseAsync()
        {
            // Passes this page so the service closes this popup.
            await DisplayPopupService.Instance.ClosePopupAsync(this);
        }
    }
}
