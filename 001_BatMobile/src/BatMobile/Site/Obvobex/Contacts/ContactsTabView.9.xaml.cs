using BatMobile.Site;
using BatMobile.Site.Clients;
using SolbeRia;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Contacts
{
    public partial class ContactsTabView : ContentView
    {
    }
}
