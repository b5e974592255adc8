using Xamarin.Forms;
using BatMobile.Site.Clients;

namespace BatMobile.Site.Obvobex.Contacts
{
    public partial class ContactsTabView : ContentView
    {
        /// <summary>
        /// Bindings name no source, so they resolve against whatever BindingContext this view later
        /// receives; nameof keeps the paths in step with renamed properties.
        /// </summary>
        private static View CreateBoardMemberView()
        {
            var identite = new Label();
            identite.SetBinding(Label.TextProperty, nameof(CoOwnershipBoardMemberViewModel.Identite), BindingMode.OneWay);

            var adresse = new Entry();
            // TwoWay writes edits back to the view model, unlike the display-only OneWay labels.
            adresse.SetBinding(Entry.TextProperty, nameof(CoOwnershipBoardMemberViewModel.Adresse), BindingMode.TwoWay);

            var contact = new Label();
            contact.SetBinding(Label.TextProperty, nameof(CoOwnershipBoardMemberViewModel.ContactString), BindingMode.OneWay);

            var observations = new Editor();
            observations.SetBinding(Editor.TextProperty, nameof(CoOwnershipBoardMemberViewModel.Observations), BindingMode.TwoWay);

            return new StackLayout
            {
                Children = { identite, adresse, contact, observations }
            };
        }
    }
}
