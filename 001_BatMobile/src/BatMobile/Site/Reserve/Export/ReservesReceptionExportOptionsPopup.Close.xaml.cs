/*
 * Lets this export options popup close itself through the shared popup service instance.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.Export
{
    public partial class ReservesReceptionExportOptionsPopup : TemplatedPopupPage
    {
        private async Task CloseAsync( )
        {
            // Passes this page as the popup to close.
            await DisplayPopupService.Instance.ClosePopupAsync( this );
        }
    }
}
