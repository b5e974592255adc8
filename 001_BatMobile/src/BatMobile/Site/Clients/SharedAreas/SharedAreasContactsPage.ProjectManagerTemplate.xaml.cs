/*
 * Builds, in code, the list row for one project manager client on the contacts page: a tappable
 * button with organization, name and contact labels, a delete button at the top right, and a
 * separator below it. Commands and the client list are bound through the element named
 * sharedAreasContactsPage, which FindByName looks up in the name scopes of parentValues. Styles
 * and colors come from FindResource, which searches those same parents before the application
 * resources. parentValues should therefore be set before LoadDataTemplate runs; otherwise name
 * lookups return null and resources come only from the application.
 */
using BatMobile.SDK.Behaviors;
using BatMobile.SDK.Loc;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace BatMobile.Site.Clients.SharedAreas
{
	public partial class SharedAreasContactsPage : PageSkeleton
	{
		private sealed partial class ProjectManagerTemplate
		{
			/// <summary>
			/// Ancestor objects, searched in array order by FindResource and FindByName. When null,
			/// no names are found and only application resources are used.
			/// </summary>
			internal object[] parentValues;

			internal object LoadDataTemplate()
			{
				var container = new StackLayout { Spacing = 0 };
				// Looked up once and reused as the binding source for both commands and the
				// separator's client list, because the row's own BindingContext is the client
				// item, not the page view model.
				var sharedAreasContactsPage = FindByName("sharedAreasContactsPage");

				var contentClientDetails = new ContentButton
				{
					ClickedBackgroundColor = (Color)FindResource("AppColorLum60"),
					Padding = new Thickness(10)
				};
				contentClientDetails.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.ProjectManagerClientsVM.EditClientCommand", source: sharedAreasContactsPage));
				// Path "." passes the row's client item itself to EditClientCommand.
				contentClientDetails.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));

				var contentClientInfos = new AbsoluteLayout();

				var contentClientName = new StackLayout { Spacing = 10 };
				// Proportional bounds (0,0,1,1) with all flags make the label stack fill the whole
				// absolute layout, so the delete button added later is drawn over it.
				contentClientName.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0, 0, 1, 1));
				contentClientName.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.All);

				var clientOrganization = new StackLayout { Spacing = 0 };
				var organizationTitle = new Label();
				organizationTitle.SetBinding(Label.TextProperty, Wording("Wording.Business", "organization"));
				organizationTitle.Style = (Style)FindResource("listTitle");
				clientOrganization.Children.Add(organizationTitle);
				var organizationValue = new Label();
				organizationValue.SetBinding(Label.TextProperty, new Binding("Societe"));
				organizationValue.Style = (Style)FindResource("listValue");
				clientOrganization.Children.Add(organizationValue);
				contentClientName.Children.Add(clientOrganization);

				var clientName = new StackLayout { Spacing = 0 };
				var nameTitle = new Label();
				nameTitle.SetBinding(Label.TextProperty, Wording("Wording.Skeleton", "name"));
				nameTitle.Style = (Style)FindResource("listTitle");
				clientName.Children.Add(nameTitle);
				var nameValue = new Label();
				nameValue.SetBinding(Label.TextProperty, new Binding("SimpleIdentite"));
				nameValue.Style = (Style)FindResource("listValue");
				clientName.Children.Add(nameValue);
				contentClientName.Children.Add(clientName);

				var clientContact = new StackLayout { Spacing = 0 };
				var contactTitle = new Label();
				contactTitle.SetBinding(Label.TextProperty, Wording("Wording.Business", "contact"));
				contactTitle.Style = (Style)FindResource("listTitle");
				clientContact.Children.Add(contactTitle);
				var contactValue = new Label();
				contactValue.SetBinding(Label.TextProperty, new Binding("ContactString"));
				contactValue.Style = (Style)FindResource("listValue");
				contactValue.MaxLines = 2;
				clientContact.Children.Add(contactValue);
				contentClientName.Children.Add(clientContact);
				contentClientInfos.Children.Add(contentClientName);

				var deleteFromListButton = new ContentButton();
				deleteFromListButton.Style = (Style)FindResource("deleteFromListButton");
				deleteFromListButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.ProjectManagerClientsVM.DeleteClientCommand", source: sharedAreasContactsPage));
				deleteFromListButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
				// Proportional x=1 and y=0 place the button at the top right corner. Width and
				// height of -1 let it size itself to its content.
				deleteFromListButton.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(1, 0, -1, -1));
				deleteFromListButton.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);
				contentClientInfos.Children.Add(deleteFromListButton);
				contentClientDetails.SetValue(ContentView.ContentProperty, contentClientInfos);
				container.Children.Add(contentClientDetails);

				var managerSeparator = new BoxView();
				managerSeparator.StyleId = "managerSeparator";
				managerSeparator.Style = (Style)FindResource("listSeparator");
				var separatorVisibility = new SeparatorVisibilityBehavior();
				// The behavior gets the separator's own item here and, from the page, the full
				// Clients collection on the next line.
				separatorVisibility.SetBinding(SeparatorVisibilityBehavior.ItemProperty, new Binding("BindingContext", source: managerSeparator));
				separatorVisibility.SetBinding(SeparatorVisibilityBehavior.SourceProperty, new Binding("BindingContext.ProjectManagerClientsVM.Clients", source: sharedAreasContactsPage));
				managerSeparator.Behaviors.Add(separatorVisibility);
				container.Children.Add(managerSeparator);

				return container;
			}

			private static BindingBase Wording(string dict, string text)
			{
				var extension = new LocExtension { Dict = dict, Assembly = "BatMobile", Text = text };
				// ProvideValue is called with no service provider, and its result is used directly
				// as the label's text binding.
				return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
			}

			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						// The first parent in array order whose resource dictionary holds the key
						// wins. Earlier parents therefore shadow later ones and the application
						// resources.
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
							return value;
					}
				}
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;
				// Reached when neither a parent nor the application defines the key.
				return null;
			}

			private object FindByName(string name)
			{
				if (parentValues == null)
					return null;
				foreach (var parent in parentValues)
				{
					if (parent is BindableObject bindable)
					{
						// Parents with no name scope give null and are skipped. The first match in
						// array order is returned.
						var found = NameScope.GetNameScope(bindable)?.FindByName(name);
						if (found != null)
							return found;
					}
				}
				return null;
			}
		}
	}
}
