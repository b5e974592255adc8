using BatMobile.Export;
using BatMobile.Site.Obvobex;
using Humanizer;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Clients.SharedAreas
{
    public partial class SharedAreasContactsPage
    {
    }
}
