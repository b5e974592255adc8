/*
 * Builds in code the visual tree for one entry of the complementary-info list: a tappable button
 * showing the title and value labels plus a delete button, followed by a separator line. Both
 * commands and the separator's behavior are bound through the binding context of the element named
 * "livraisonTab", which is looked up by name in the scopes of parentValues. Styles and colours
 * come from the resources of parentValues, falling back to the application's resources.
 * parentValues must be set before LoadDataTemplate is called.
 */
namespace BatMobile.Site.Obvobex.Livraison
{
    using BatMobile.SDK.Behaviors;
    using BatMobile.SDK.Loc;
    using SolbeRia.XForms.SDK.Controls.Buttons;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    public partial class LivraisonTabView : ContentView
    {
        private sealed partial class InfoComplementaireTemplate
        {
            /// <summary>
            /// Searched in array order by both lookups, so the first element holding a match wins.
            /// A null array makes either lookup throw.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var templateRoot = new StackLayout { Spacing = 0 };
                var separator = new BoxView();
                var nameScope = new NameScope();
                // Gives the item root its own name scope, so "separator" resolves inside this
                // entry only.
                NameScope.SetNameScope(templateRoot, nameScope);
                ((INameScope)nameScope).RegisterName("separator", separator);
                // Uses the registered name as StyleId only when none was already set.
                if (separator.StyleId == null)
                {
                    separator.StyleId = "separator";
                }

                var livraisonTab = FindReference("livraisonTab");

                // FindResource returns null for a missing key, and the cast of "AppColorLum60" to
                // the Color struct then throws, so that key must exist.
                var itemButton = new ContentButton
                {
                    ClickedBackgroundColor = (Color)FindResource("AppColorLum60"),
                    Padding = new Thickness(10),
                };
                // The command comes from the tab's view model rather than the item, because the
                // item's binding context is the entry itself. The "." parameter passes that entry
                // to the command.
                itemButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.InfosComplementairesVM.EditInfoComplementaireCommand", source: livraisonTab));
                itemButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));

                var content = new StackLayout { Spacing = 10 };

                var header = new Grid
                {
                    ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,auto"),
                    RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*"),
                    RowSpacing = 0,
                    ColumnSpacing = 8,
                };

                var intituleTitle = new Label();
                Grid.SetRow(intituleTitle, 0);
                Grid.SetColumn(intituleTitle, 0);
                intituleTitle.SetBinding(Label.TextProperty, Localized("intitule"));
                intituleTitle.Style = (Style)FindResource("listTitle");
                header.Children.Add(intituleTitle);

                var intituleValue = new Label();
                Grid.SetRow(intituleValue, 1);
                Grid.SetColumn(intituleValue, 0);
                intituleValue.SetBinding(Label.TextProperty, new Binding("Intitule"));
                intituleValue.Style = (Style)FindResource("listValue");
                header.Children.Add(intituleValue);

                var deleteButton = new ContentButton();
                Grid.SetColumn(deleteButton, 1);
                Grid.SetRow(deleteButton, 0);
                // Spanning both rows keeps the delete button beside the title and the value
                // together.
                Grid.SetRowSpan(deleteButton, 2);
                deleteButton.Style = (Style)FindResource("deleteFromListButton");
                deleteButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.InfosComplementairesVM.DeleteInfoComplementaireCommand", source: livraisonTab));
                deleteButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
                header.Children.Add(deleteButton);

                content.Children.Add(header);

                var descriptionStack = new StackLayout { Spacing = 0 };

                var descriptionTitle = new Label();
                descriptionTitle.SetBinding(Label.TextProperty, Localized("description"));
                descriptionTitle.Style = (Style)FindResource("listTitle");
                descriptionStack.Children.Add(descriptionTitle);

                var descriptionValue = new Label();
                descriptionValue.SetBinding(Label.TextProperty, new Binding("Description"));
                descriptionValue.Style = (Style)FindResource("listValue");
                descriptionStack.Children.Add(descriptionValue);

                content.Children.Add(descriptionStack);

                itemButton.Content = content;
                templateRoot.Children.Add(itemButton);

                separator.Style = (Style)FindResource("listSeparator");
                var separatorBehavior = new SeparatorVisibilityBehavior();
                // The behavior receives the entry this separator belongs to and the whole
                // collection, so it can compare the two.
                separatorBehavior.SetBinding(SeparatorVisibilityBehavior.ItemProperty, new Binding("BindingContext", source: separator));
                separatorBehavior.SetBinding(SeparatorVisibilityBehavior.SourceProperty, new Binding("BindingContext.InfosComplementairesVM.InfosComplementaires", source: livraisonTab));
                separator.Behaviors.Add(separatorBehavior);
                templateRoot.Children.Add(separator);

                return templateRoot;
            }

            /// <summary>
            /// Turns a wording key into a localization binding from the "Wording.Business"
            /// dictionary. ProvideValue is called with no service provider.
            /// </summary>
            private static BindingBase Localized(string text)
            {
                var extension = new LocExtension { Dict = "Wording.Business", Assembly = "BatMobile", Text = text };
                return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
            }

            /// <summary>
            /// Returns the first element named name in the name scope of any BindableObject in
            /// parentValues. Non-bindable values and values without a scope are skipped. Returns
            /// null when nothing matches.
            /// </summary>
            private object FindReference(string name)
            {
                foreach (var value in parentValues)
                {
                    if (value is BindableObject bindable)
                    {
                        var scope = NameScope.GetNameScope(bindable);
                        var found = scope?.FindByName(name);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Checks each VisualElement's own resources in parentValues order before the
            /// application-level resources. Returns null when neither holds the key.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var value in parentValues)
                {
                    if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                    {
                        return resource;
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationResource))
                {
                    return applicationResource;
                }

                return null;
            }
        }
    }
}
