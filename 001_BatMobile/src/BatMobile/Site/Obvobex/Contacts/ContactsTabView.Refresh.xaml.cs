/*
 * Refreshes the contacts tab by asking its bound view model to repopulate the contact list.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Site.Clients;

namespace BatMobile.Site.Obvobex.Contacts {
	public partial class ContactsTabView : ContentView, SDK.IRefreshableView {

        /// <summary>
        /// Does nothing if BindingContext is null or isn't a PropertyManagementCompanyViewModel.
        /// </summary>
        public void Refresh () {
            (BindingContext as PropertyManagementCompanyViewModel)?.PopulateContactList ();
        }
	}
}
