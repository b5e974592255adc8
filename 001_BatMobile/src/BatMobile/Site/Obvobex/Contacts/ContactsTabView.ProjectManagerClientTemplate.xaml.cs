/*
 * Builds, in code rather than XAML, the item template for one project manager client: three labels
 * bound to its company, identity and contact text. The template is a static field, so all
 * ContactsTabView instances share it, and each item gets a new view from the factory method.
 */
using BatMobile.Site.Clients;
using BatMobile.Site.Decoupage.Model.Infos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Contacts
{
    public partial class ContactsTabView : ContentView
    {
        private static readonly DataTemplate ProjectManagerClientTemplate = new DataTemplate(CreateProjectManagerClientView);

        private static View CreateProjectManagerClientView()
        {
            var societeLabel = new Label();
            societeLabel.SetBinding(Label.TextProperty, nameof(ProjectManagerClientViewModel.Societe));

            var identiteLabel = new Label();
            identiteLabel.SetBinding(Label.TextProperty, nameof(ProjectManagerClientViewModel.SimpleIdentite));

            var contactLabel = new Label();
            contactLabel.SetBinding(Label.TextProperty, nameof(ProjectManagerClientViewModel.ContactString));

            // The stack shows the labels in the order company, identity, contact, and each label
            // binds against the item's binding context.
            return new StackLayout
            {
                Children = { societeLabel, identiteLabel, contactLabel }
            };
        }
    }
}
