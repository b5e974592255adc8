/*
 * Builds, in code, the data template for group rows of the composition popup. Each row is a
 * tappable button whose content is a four-column grid holding a chevron glyph, a check box, a
 * folder glyph and the group's label. The button and the grid both take their binding context from
 * the templated parent, so every binding inside resolves against the group item that the row
 * displays. Tapping the row runs that item's ChangeVisibilityCommand, and both glyphs switch text
 * according to its IsVisible value.
 */
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.FormTemplates.Composition {
    public partial class CompositionModificationPopup : TemplatedPopupPage
    {
        private DataTemplate CreateGroupItemTemplate()
        {
            // The factory runs for each realised item, so every row gets its own set of controls
            // and none are shared between rows.
            return new DataTemplate(() =>
            {
                var button = new ContentButton();
                button.SetBinding(BindableObject.BindingContextProperty,
                    new Binding("BindingContext", source: RelativeBindingSource.TemplatedParent));
                button.SetBinding(ContentButton.CommandProperty, new Binding("ChangeVisibilityCommand"));
                button.SetValue(ContentButton.ClickedTextColorProperty, Color.LightGray);

                var grid = new Grid();
                grid.SetBinding(BindableObject.BindingContextProperty,
                    new Binding("BindingContext", source: RelativeBindingSource.TemplatedParent));
                // The first three columns are 12, 30 and 30 wide, and the last takes the remaining
                // width. Column 0 holds the chevron, 1 the check box, 2 the folder and 3 the
                // label.
                grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("12,30,30,*");
                grid.ColumnSpacing = 2d;

                var chevron = new AwesomeLabel
                {
                    FontSize = 14d,
                    Text = "\uF054",
                    TextColor = Color.Black,
                    WidthRequest = 30d,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                chevron.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
                Grid.SetColumn(chevron, 0);
                // The chevron appears only for groups that have content: an IsEmpty of true is
                // negated, which hides it.
                chevron.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsEmpty", converter: FindConverter("negateBooleanConverter")));
                // The trigger binding resolves against the group item inherited as binding
                // context, not against the label's own IsVisible property. When that value
                // compares equal to "True", the glyph text is replaced, and it reverts once the
                // value changes back.
                var chevronTrigger = new DataTrigger(typeof(AwesomeLabel))
                {
                    Binding = new Binding("IsVisible"),
                    Value = "True"
                };
                chevronTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF078" });
                chevron.Triggers.Add(chevronTrigger);
                grid.Children.Add(chevron);

                var checkBox = new CheckBox
                {
                    WidthRequest = 10d,
                    HeightRequest = 10d,
                    Margin = new Thickness(0d, 0d, 3d, 0d)
                };
                Grid.SetColumn(checkBox, 1);
                // CheckBox.IsChecked binds two-way by default, so toggling the box writes
                // AreAllSubGroupsChecked back to the group.
                checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("AreAllSubGroupsChecked"));
                grid.Children.Add(checkBox);

                var folder = new AwesomeLabel
                {
                    FontSize = 20d,
                    TextColor = Color.Black,
                    Text = "\uF07B",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                folder.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
                Grid.SetColumn(folder, 2);
                // This uses the same IsVisible switch as the chevron, here swapping the folder
                // glyph.
                var folderTrigger = new DataTrigger(typeof(AwesomeLabel))
                {
                    Binding = new Binding("IsVisible"),
                    Value = "True"
                };
                folderTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF07C" });
                folder.Triggers.Add(folderTrigger);
                grid.Children.Add(folder);

                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(label, 3);
                label.SetBinding(Label.TextProperty, new Binding("LabelToDisplay"));
                grid.Children.Add(label);

                button.Content = grid;
                return button;
            });
        }

        /// <summary>
        /// Page resources are searched before application resources. If the page holds the key with
        /// a value that is not an IValueConverter, the method returns null without checking the
        /// application. A key found in neither place also yields null.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
