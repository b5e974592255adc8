/*
 * Builds a DataTemplate whose rows are a ContentButton wrapping a three-column grid: a checkbox,
 * an AuditShapeView and a label. Every binding path resolves against the item the template is
 * applied to. The checkbox writes IsSelected back to the item, and tapping the row runs the item's
 * ToggleIsSelectedCommand.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Site.Audit.Elements;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.Popups;

namespace BatMobile.Site.Audit.FormTemplates.Composition
{
    public partial class CompositionModificationPopup : TemplatedPopupPage
    {
        private static DataTemplate CreateCompositionItemTemplate()
        {
            // The factory runs each time the template is instantiated, so every row gets its own
            // controls and none are shared between items.
            return new DataTemplate(() =>
            {
                // A 30-unit checkbox column and a 20-unit shape column; the label takes the rest.
                // In a 200-wide row, with two 2-unit gaps, the label gets 200 - 30 - 20 - 4 = 146.
                var grid = new Grid
                {
                    ColumnSpacing = 2d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(30d) },
                        new ColumnDefinition { Width = new GridLength(20d) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var checkBox = new CheckBox
                {
                    WidthRequest = 10d,
                    HeightRequest = 10d,
                    Margin = new Thickness(0d, 0d, 3d, 0d)
                };
                Grid.SetColumn(checkBox, 0);
                // TwoWay, so ticking the box updates the item's IsSelected, not just the display.
                checkBox.SetBinding(CheckBox.IsCheckedProperty, "IsSelected", BindingMode.TwoWay);
                grid.Children.Add(checkBox);

                var shapeView = new AuditShapeView
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(shapeView, 1);
                // Set directly rather than bound, so every row's shape has the same 15-unit width
                // and fits inside the 20-unit column.
                shapeView.SetValue(AuditShapeView.DesiredWidthProperty, 15d);
                shapeView.SetBinding(AuditShapeView.AuditShapeProperty, "AuditShape");
                shapeView.SetBinding(AuditShapeView.ShapeBackgroundProperty, "StatusBrush");
                grid.Children.Add(shapeView);

                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black
                };
                Grid.SetColumn(label, 2);
                label.SetBinding(Label.TextProperty, "LabelToDisplay");
                // The label turns italic while GroupNotExisting is true and reverts to its normal
                // font when it becomes false.
                var groupNotExistingTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("GroupNotExisting"),
                    Value = true
                };
                groupNotExistingTrigger.Setters.Add(new Setter
                {
                    Property = Label.FontAttributesProperty,
                    Value = FontAttributes.Italic
                });
                label.Triggers.Add(groupNotExistingTrigger);
                grid.Children.Add(label);

                var button = new ContentButton();
                // Binds the button's context to the templated parent's, the item the template was
                // applied to; the grid children inherit it, so their paths resolve against the
                // item.
                button.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: RelativeBindingSource.TemplatedParent));
                button.SetBinding(ContentButton.CommandProperty, "ToggleIsSelectedCommand");
                // Because the grid is the button's content, the whole row is the tap target.
                button.Content = grid;
                return button;
            });
        }
    }
}
