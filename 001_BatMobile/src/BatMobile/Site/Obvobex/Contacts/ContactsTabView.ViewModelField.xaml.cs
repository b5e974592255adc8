/*
 * Declares the private GestionnairesViewModel field in one part of the partial ContactsTabView
 * content view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MoreLinq;
using BatMobile.Site.Decoupage.Model.Infos;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Site.Obvobex.Contacts
{
    public partial class ContactsTabView : ContentView
    {
        private GestionnairesViewModel _viewModel;

    }
}
