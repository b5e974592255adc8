/*
 * Code-behind for the client edition popup, a TemplatedPopupPage whose parameterless constructor
 * only builds the XAML-declared layout through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SolbeRia.XForms.SDK.Controls.Popups;
using BatMobile.Referentiel.Contact;
using BatMobile.SDK.Controls;
using BatMobile.Site.Clients;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Site.Clients
{ 
    public partial class ClientEditionPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        public ClientEditionPopup()
        {
            InitializeComponent();
        }
    }
}
