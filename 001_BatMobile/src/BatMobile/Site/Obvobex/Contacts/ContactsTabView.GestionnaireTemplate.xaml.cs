/*
 * Builds, in code, the item template for a list of managers: a two-column grid whose wide left
 * cell is a tappable block of four labelled fields and whose narrow right cell holds a delete
 * button and a client view, with a separator below spanning both columns. The commands bind
 * through this view's own BindingContext, while the field labels and command parameters bind to
 * the item each cell is given.
 */
namespace BatMobile.Site.Obvobex.Contacts {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using BatMobile.SDK.Behaviors;
    using BatMobile.SDK.Loc;
    using SolbeRia.XForms.SDK.Controls.Buttons;
    
    
    public partial class ContactsTabView : Xamarin.Forms.ContentView {
        
        private DataTemplate CreateGestionnaireTemplate() {
            // DataTemplate calls the factory once for every cell it realises, so each list item
            // gets its own grid, buttons and bindings.
            return new DataTemplate(CreateGestionnaireView);
        }
        
        private object CreateGestionnaireView() {
            var grid = new Grid {
                ColumnSpacing = 0d,
                RowSpacing = 0d
            };
            // The star column takes whatever width the auto-sized action column leaves, and the
            // auto second row is sized to the separator alone.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            
            var editButton = new ContentButton {
                ClickedBackgroundColor = (Color)FindResource("AppColorLum60"),
                Padding = new Thickness(10d)
            };
            Grid.SetRow(editButton, 0);
            Grid.SetColumn(editButton, 0);
            // The item's BindingContext is the list entry, so the command path must start from
            // this view with source: this; the "." binding then passes the entry itself as the
            // parameter.
            editButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.GestionnairesVM.EditGestionnaireCommand", source: this));
            editButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
            
            var fields = new StackLayout { Spacing = 10d };
            fields.Children.Add(CreateField("Wording.Business", "organization", "Societe"));
            fields.Children.Add(CreateField("Wording.Skeleton", "name", "SimpleIdentite"));
            fields.Children.Add(CreateField("Wording.Business", "contact", "ContactString", 2));
            fields.Children.Add(CreateField("Wording.Business", "observations", "Observations"));
            editButton.Content = fields;
            grid.Children.Add(editButton);
            
            var actions = new StackLayout {
                Spacing = 10d,
                Padding = new Thickness(10d)
            };
            Grid.SetRow(actions, 0);
            Grid.SetColumn(actions, 1);
            
            var deleteButton = new ContentButton {
                Style = (Style)FindResource("deleteFromListButton")
            };
            // Same pattern as the edit button: the command comes from this view's context and the
            // tapped entry is the parameter.
            deleteButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.GestionnairesVM.DeleteGestionnaireCommand", source: this));
            deleteButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
            actions.Children.Add(deleteButton);
            
            var clientView = new ContentView {
                ControlTemplate = (ControlTemplate)FindResource("obvobexClientView")
            };
            actions.Children.Add(clientView);
            grid.Children.Add(actions);
            
            var separator = new BoxView { StyleId = "gestSeparator" };
            Grid.SetRow(separator, 1);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);
            separator.Style = (Style)FindResource("listSeparator");
            var separatorBehavior = new SeparatorVisibilityBehavior();
            // The behaviour receives both the separator's own entry and the whole list from this
            // view's context, so it can relate one entry to the full collection.
            separatorBehavior.SetBinding(SeparatorVisibilityBehavior.ItemProperty, new Binding("BindingContext", source: separator));
            separatorBehavior.SetBinding(SeparatorVisibilityBehavior.SourceProperty, new Binding("BindingContext.GestionnairesVM.Gestionnaires", source: this));
            separator.Behaviors.Add(separatorBehavior);
            grid.Children.Add(separator);
            
            return grid;
        }
        
        /// <summary>
        /// Stacks a localised title over a value label bound to valuePath on the item; a maxLines
        /// of -1, the Label default, leaves the value unlimited, while the contact field passes 2.
        /// </summary>
        private StackLayout CreateField(string dict, string text, string valuePath, int maxLines = -1) {
            var field = new StackLayout { Spacing = 0d };
            
            var title = new Label();
            title.SetBinding(Label.TextProperty, Loc(dict, text));
            title.Style = (Style)FindResource("listTitle");
            field.Children.Add(title);
            
            var value = new Label();
            value.SetBinding(Label.TextProperty, new Binding(valuePath));
            value.Style = (Style)FindResource("listValue");
            value.MaxLines = maxLines;
            field.Children.Add(value);
            
            return field;
        }
        
    }
}
