/*
 * Sets up the item templates for the contact tab's bindable lists and builds the row view used for
 * board members. Init registers a control template resource and attaches a DataTemplate to each
 * list. The board member template calls CreateBoardMemberView per item, which uses FindStyle for
 * its separator's style.
 */
using BatMobile.SDK.Behaviors;
using BatMobile.SDK.Loc;
using BatMobile.Site.Clients;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Contacts
{
	public partial class ContactsTabView : ContentView
	{

        /// <summary>
        /// Joins the rows of the tab's lists: owners, tenants and managers (with their client
        /// portal access panel), then the shared areas' board members and project manager clients.
        /// </summary>
        private void Init()
        {
            // Resources.Add throws if the key is already present, so Init can only run once per
            // instance.
            Resources.Add("obvobexClientView", new ControlTemplate(new ObvobexAccessTemplate(this).LoadDataTemplate));
            BindableLayout.SetItemTemplate(proprietairesItems, new DataTemplate(LoadDataTemplate));
            BindableLayout.SetItemTemplate(locatairesItems, new DataTemplate(new LocataireTemplate { parentValues = new object[] { this } }.LoadDataTemplate));
            BindableLayout.SetItemTemplate(gestionnairesItems, CreateGestionnaireTemplate());
            // Passing the method means the DataTemplate calls CreateBoardMemberView for every
            // item, so rows never share a view.
            BindableLayout.SetItemTemplate(boardMembersItems, new DataTemplate(CreateBoardMemberView));
            BindableLayout.SetItemTemplate(projectManagerClientsItems, ProjectManagerClientTemplate);
        }

        private View CreateBoardMemberView()
        {
            var details = new StackLayout
            {
                Spacing = 10,
                Padding = new Thickness(10),
                Children =
                {
                    this.CreateField("Wording.Skeleton", "name", "Identite"),
                    this.CreateField("Wording.Skeleton", "address", "Adresse"),
                    this.CreateField("Wording.Business", "contact", "ContactString", 2),
                    this.CreateField("Wording.Business", "observations", "Observations")
                }
            };

            var separator = new BoxView { Style = this.FindStyle("listSeparator") };
            var separatorBehavior = new SeparatorVisibilityBehavior();
            // The separator inherits the row's BindingContext, so this binding hands the behavior
            // the current item.
            separatorBehavior.SetBinding(SeparatorVisibilityBehavior.ItemProperty, new Binding("BindingContext", source: separator));
            // The second binding gives the behavior the whole board member client list, taken from
            // the contacts tab's context rather than the row's.
            separatorBehavior.SetBinding(SeparatorVisibilityBehavior.SourceProperty, new Binding("BindingContext.CoOwnershipBoardMembersVM.Clients", source: this.contactsTab));
            separator.Behaviors.Add(separatorBehavior);

            return new StackLayout
            {
                Spacing = 0,
                Children = { details, separator }
            };
        }

        /// <summary>
        /// Looks in this view's resources before the application's, so a local style with the same
        /// key wins. Returns null if the key is in neither, or if the value found is not a Style;
        /// the separator then keeps its default look.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out object value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
