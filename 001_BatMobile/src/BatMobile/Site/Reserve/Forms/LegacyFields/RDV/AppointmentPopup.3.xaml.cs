using BatMobile.SDK.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentPopup : CustomPopupPage
    {
    }
}
