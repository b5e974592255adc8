/*
 * Builds, in code, the control trees for two list item templates: a color swatch and a checkable
 * row. Each LoadDataTemplate call returns a new tree whose root carries its own NameScope and
 * whose bindings read properties of the bound item. The swatch's selection command is found on an
 * element named "this", located by searching parentValues. The row's command is taken from the
 * item itself.
 */
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Customizing
{
    public partial class MinuteCustomizingSettingsView : ContentView
    {
        private sealed partial class ColorSwatchTemplate
        {
            /// <summary>
            /// Each call makes a new 30×30 swatch button. It reads IsSelected, Color and IsNoColor
            /// from the bound item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var button = new RoundedButton
                {
                    HeightRequest = 30.0,
                    WidthRequest = 30.0,
                    Triggers =
                    {
                        new DataTrigger(typeof(RoundedButton))
                        {
                            // While the item's IsSelected is true, the border thickness changes
                            // from the base 1 to 4, marking the chosen swatch.
                            Binding = new Binding("IsSelected"),
                            Value = "True",
                            Setters =
                            {
                                new Setter {Property = RoundedButton.BorderThicknessProperty, Value = 4}
                            }
                        }
                    }
                };
                // A separate name scope per generated button keeps names in one item's tree from
                // clashing with another's.
                NameScope.SetNameScope(button, new NameScope());
                button.SetValue(RoundedButton.RadiusProperty, new CornerRadiusTypeConverter()
                    .ConvertFromInvariantString("4"));
                button.SetBinding(RoundedButton.BackgroundColorProperty, new Binding("Color"));
                // The command is not read from the item. It comes from the BindingContext of
                // whatever FindByName("this") returns.
                button.SetBinding(ContentButton.CommandProperty,
                    new Binding("BindingContext.SelectBorderColorCommand", source: FindByName("this")));
                // The "." path passes the whole item as the command parameter, so the command
                // receives the swatch that was tapped.
                button.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
                button.SetValue(RoundedButton.BorderColorProperty, Color.FromHex("#303030"));
                button.SetValue(RoundedButton.BorderThicknessProperty, 1);

                // Draws a red diagonal from the bottom-left to the top-right of the 30×30 area.
                // The binding below shows it only for the item flagged IsNoColor.
                var noColorLine = new Line
                {
                    X1 = 0.0,
                    Y1 = 30.0,
                    X2 = 30.0,
                    Y2 = 0.0,
                    StrokeThickness = 2.0,
                    Stroke = new SolidColorBrush(Color.Red)
                };
                noColorLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNoColor"));

                // This FontAwesome label is visible only for the selected item. On the no-color
                // item it gets a white background with alpha aa, laid over the red line.
                var checkLabel = new AwesomeLabel
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = (TextAlignment) new TextAlignmentConverter()
                        .ConvertFromInvariantString("Center"),
                    HorizontalTextAlignment = (TextAlignment) new TextAlignmentConverter()
                        .ConvertFromInvariantString("Center"),
                    Text = "\uf00c",
                    TextColor = Color.FromHex("#303030"),
                    FontSize = 20,
                    Triggers =
                    {
                        new DataTrigger(typeof(AwesomeLabel))
                        {
                            Binding = new Binding("IsNoColor"),
                            Value = "True",
                            Setters =
                            {
                                new Setter {Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#aaFFFFFF")}
                            }
                        }
                    }
                };
                checkLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));

                // The line and the label share the grid's single cell, so they are stacked on top
                // of each other.
                var grid = new Grid
                {
                    Children =
                    {
                        noColorLine,
                        checkLabel
                    }
                };
                button.SetValue(ContentView.ContentProperty, grid);
                return button;
            }

            /// <summary>
            /// Checks parentValues in order and returns the first element named name found in any
            /// BindableObject's name scope. Entries that are not bindable or have no scope are
            /// skipped. Returns null when nothing matches, including when parentValues is empty.
            /// </summary>
            private object FindByName(string name)
            {
                foreach (var value in parentValues)
                {
                    if (value is BindableObject bindable)
                    {
                        var found = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }
        }

        private sealed class CheckableItemTemplate
        {
            internal object[] parentValues;
            internal MinuteCustomizingSettingsView root;

            internal object LoadDataTemplate()
            {
                // The checkbox is input-transparent, so it never toggles itself. Its checked state
                // follows IsSelected only.
                var checkBox = new CheckBox
                {
                    InputTransparent = true
                };
                checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelected"));

                var label = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, new Binding("Label"));

                // The inner layout is also input-transparent, so a tap anywhere on the row reaches
                // the button.
                var button = new ContentButton
                {
                    Content = new StackLayout
                    {
                        InputTransparent = true,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            checkBox,
                            label
                        }
                    }
                };
                NameScope.SetNameScope(button, new NameScope());
                // Unlike the swatch, the command is read from the item itself, and the item is
                // passed as its parameter.
                button.SetBinding(ContentButton.CommandProperty, new Binding("SwitchSelectionCommand"));
                button.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
                return button;
            }
        }
    }
}
