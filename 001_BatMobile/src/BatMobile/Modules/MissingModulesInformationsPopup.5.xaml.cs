using BatMobile;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SolbeRia.PCL.SDK;
using SolbeRia.Security;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms.Xaml;

namespace BatMobile.Modules
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MissingModulesInformationsPopup : TemplatedPopupPage
    {
    }
}
