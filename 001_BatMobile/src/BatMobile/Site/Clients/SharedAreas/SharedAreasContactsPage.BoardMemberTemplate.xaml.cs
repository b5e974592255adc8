/*
 * Builds, in code, the list cell for one board member on the shared-areas contacts page: a
 * tappable card with name, address, contact and observations, a delete button in its top right
 * corner, and a separator below. Both buttons bind their commands to the page's view model, found
 * by searching up the visual tree, and pass the cell's own item as the parameter. Caption labels
 * get localized text through bindings made by Loc. The separator behavior reads the contact list
 * through the page field, so that field is expected to hold the page when the template is built.
 */
using BatMobile.SDK.Behaviors;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Clients.SharedAreas
{
    public partial class SharedAreasContactsPage
    {
        private sealed partial class BoardMemberTemplate
        {
            internal SharedAreasContactsPage page;

            /// <summary>
            /// Each call builds a fresh tree of controls, so every cell gets its own instances; the
            /// root StackLayout is returned as object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rootLayout = new StackLayout
                {
                    Spacing = 0.0
                };

                var contactButton = new ContentButton
                {
                    Padding = new Thickness(10.0)
                };
                // The command lives on the page's view model, not on the item, so the binding
                // climbs to the page; the path starts at BindingContext because the source is the
                // page itself.
                contactButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.CoOwnershipBoardMembersVM.EditClientCommand", source: PageSource()));
                // The "." path passes the item bound to this cell, so the edit command knows which
                // client was tapped.
                contactButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
                contactButton.SetDynamicResource(ContentButton.ClickedBackgroundColorProperty, "AppColorLum60");

                // An AbsoluteLayout lets the delete button sit over the text stack instead of
                // taking space beside it.
                var contactLayout = new AbsoluteLayout();

                var contactStackLayout = new StackLayout
                {
                    Spacing = 10.0
                };
                // Proportional bounds (0, 0, 1, 1) with All flags make the text stack fill the
                // whole layout.
                AbsoluteLayout.SetLayoutBounds(contactStackLayout, new Rectangle(0.0, 0.0, 1.0, 1.0));
                AbsoluteLayout.SetLayoutFlags(contactStackLayout, AbsoluteLayoutFlags.All);

                var firstNameStackLayout = new StackLayout
                {
                    Spacing = 0.0
                };
                var label1 = new Label();
                // The caption is a binding from Loc rather than a fixed string, so its text comes
                // from the localization dictionary.
                label1.SetBinding(Label.TextProperty, Loc("Wording.Skeleton", "name"));
                label1.SetDynamicResource(VisualElement.StyleProperty, "listTitle");
                firstNameStackLayout.Children.Add(label1);
                var label2 = new Label();
                label2.SetBinding(Label.TextProperty, new Binding("Identite", BindingMode.OneWay));
                label2.SetDynamicResource(VisualElement.StyleProperty, "listValue");
                firstNameStackLayout.Children.Add(label2);
                contactStackLayout.Children.Add(firstNameStackLayout);

                var extraStackLayout = new StackLayout
                {
                    Spacing = 0.0
                };
                var label3 = new Label();
                label3.SetBinding(Label.TextProperty, Loc("Wording.Skeleton", "address"));
                label3.SetDynamicResource(VisualElement.StyleProperty, "listTitle");
                extraStackLayout.Children.Add(label3);
                var label4 = new Label();
                label4.SetBinding(Label.TextProperty, new Binding("Adresse"));
                label4.SetDynamicResource(VisualElement.StyleProperty, "listValue");
                extraStackLayout.Children.Add(label4);
                contactStackLayout.Children.Add(extraStackLayout);

                var contactInformationLayout = new StackLayout
                {
                    Spacing = 0.0
                };
                var labelContactTitle = new Label();
                labelContactTitle.SetBinding(Label.TextProperty, Loc("Wording.Business", "contact"));
                labelContactTitle.SetDynamicResource(VisualElement.StyleProperty, "listTitle");
                contactInformationLayout.Children.Add(labelContactTitle);
                // MaxLines caps a long contact string at two lines.
                var labelContact = new Label
                {
                    MaxLines = 2
                };
                labelContact.SetBinding(Label.TextProperty, new Binding("ContactString", BindingMode.OneWay));
                labelContact.SetDynamicResource(VisualElement.StyleProperty, "listValue");
                contactInformationLayout.Children.Add(labelContact);
                contactStackLayout.Children.Add(contactInformationLayout);

                var observationsStackLayout = new StackLayout
                {
                    Spacing = 0.0
                };
                var labelObservations = new Label();
                labelObservations.SetBinding(Label.TextProperty, Loc("Wording.Business", "observations"));
                labelObservations.SetDynamicResource(VisualElement.StyleProperty, "listTitle");
                observationsStackLayout.Children.Add(labelObservations);
                var labelObservation = new Label();
                labelObservation.SetBinding(Label.TextProperty, new Binding("Observations"));
                labelObservation.SetDynamicResource(VisualElement.StyleProperty, "listValue");
                observationsStackLayout.Children.Add(labelObservation);
                contactStackLayout.Children.Add(observationsStackLayout);

                contactLayout.Children.Add(contactStackLayout);

                var removeButton = new ContentButton();
                removeButton.SetDynamicResource(VisualElement.StyleProperty, "deleteFromListButton");
                // Same ancestor lookup as the edit command; the parameter is again this cell's
                // item.
                removeButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.CoOwnershipBoardMembersVM.DeleteClientCommand", source: PageSource()));
                removeButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
                // With PositionProportional only X and Y are proportional: X 1.0 and Y 0 pin the
                // button to the top right corner, while width and height of -1 mean
                // AbsoluteLayout.AutoSize, so the button keeps its natural size.
                AbsoluteLayout.SetLayoutBounds(removeButton, new Rectangle(1.0, 0.0, -1.0, -1.0));
                AbsoluteLayout.SetLayoutFlags(removeButton, AbsoluteLayoutFlags.PositionProportional);
                contactLayout.Children.Add(removeButton);

                contactButton.Content = contactLayout;
                rootLayout.Children.Add(contactButton);

                var contactSeparator = new BoxView
                {
                    StyleId = "cobmSeparator"
                };
                contactSeparator.SetDynamicResource(VisualElement.StyleProperty, "listSeparator");
                var seperatorBehavior = new SeparatorVisibilityBehavior();
                // The separator's binding context is inherited from the cell, so this hands the
                // behavior the cell's contact.
                seperatorBehavior.SetBinding(SeparatorVisibilityBehavior.ItemProperty, new Binding("BindingContext", source: contactSeparator));
                // Compared against the item, this list lets the behavior hide the separator under
                // the last contact; the path must match the collection the page lists. A behavior
                // has no ancestors to find, so its source is the page itself.
                seperatorBehavior.SetBinding(SeparatorVisibilityBehavior.SourceProperty, new Binding("BindingContext.CoOwnershipBoardMembersVM.Clients", source: page));
                contactSeparator.Behaviors.Add(seperatorBehavior);
                rootLayout.Children.Add(contactSeparator);

                // Contains the card followed by its separator.
                return rootLayout;
            }

            /// <summary>
            /// FindAncestor looks for the nearest SharedAreasContactsPage above the bound element,
            /// so these bindings resolve once the cell is attached under that page.
            /// </summary>
            private static RelativeBindingSource PageSource()
            {
                return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SharedAreasContactsPage));
            }

            /// <summary>
            /// Sets up LocExtension as XAML would, with the assembly fixed to "BatMobile", and asks
            /// it for a binding instead of a string.
            /// </summary>
            private static BindingBase Loc(string dict, string text)
            {
                var locExtension = new LocExtension
                {
                    Dict = dict,
                    Assembly = "BatMobile",
                    Text = text
                };
                // The cast selects the IMarkupExtension<BindingBase> form, whose result can go
                // straight to SetBinding; null is passed where a service provider would go.
                return ((IMarkupExtension<BindingBase>)locExtension).ProvideValue(null);
            }
        }
    }
}
