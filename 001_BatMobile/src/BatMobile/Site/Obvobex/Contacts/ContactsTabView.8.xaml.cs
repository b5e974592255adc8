using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Site.Clients;

namespace BatMobile.Site.Obvobex.Contacts {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ContactsTabView : ContentView, SDK.IRefreshableView {
		/// <summary>
		/// The contact tab view shows company, name and contact summary.
		/// </summary>
		public ContactsTabView () {
			InitializeComponent (); 
        }

        /// <summary>
        /// Does nothing unless the BindingContext is a PropertyManagementCompanyViewModel; a null
        /// or other context is silently skipped.
        /// </summary>
        public void Refresh () {
            (BindingContext as PropertyManagementCompanyViewModel)?.PopulateContactList ();
        }
	}
}
