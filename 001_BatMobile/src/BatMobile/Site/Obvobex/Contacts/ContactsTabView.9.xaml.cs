using BatMobile.Site;
using BatMobile.Site.Buildings;
using BatMobile.Site.Clients;
using BatMobile.Site.Obvobex.ClientDetails.CompanyDetails;
using BatMobile.Site.Reports.Pager;
using SolbeRia;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Contacts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsTabView : ContentView
    {
    }
}
