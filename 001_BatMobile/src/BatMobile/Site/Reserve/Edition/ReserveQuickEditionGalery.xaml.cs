/*
 * A quick-edition popup page for a reserve, bound to the view model it is given, which closes
 * itself through the shared popup service and holds off the back button while a photo is taken.
 */
using BatMobile.Services;
using BatMobile.SDK.Utils;
using System.Threading.Tasks;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Edition
{
    public partial class ReserveQuickEditionGalery
    {
        public MutexAsyncCommand CloseCommand { get; set; }
        public ReserveQuickEditionGalery(ReserveQuickEditionViewModel vm)
        {
            CloseCommand = new MutexAsyncCommand(CloseAsync);
            BindingContext = vm;
            InitializeComponent();
        }

        async Task CloseAsync()
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
        }

        protected override bool OnBackButtonPressed()
        {
            ReserveQuickEditionViewModel vm = BindingContext as ReserveQuickEditionViewModel;
            // Returning true marks the back press as handled, so the popup stays open; false lets
            // the default back handling run.
            if (vm == null)
                return true;

            if (vm.IsTakingPhoto)
                return true;
            return false;
        }
    }
}
