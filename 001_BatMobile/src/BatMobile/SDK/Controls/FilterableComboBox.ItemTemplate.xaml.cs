/*
 * Builds the row template for the combo box's item list: each row shows a label whose text, color
 * and weight come from the bound item, runs the item's SelectionCommand when tapped, and gets a
 * highlight background while the item's Selected value matches "True".
 */
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public partial class FilterableComboBox
    {
        private DataTemplate LoadDataTemplate()
        {
            // The factory runs once per created cell, so each row gets its own label, recognizer
            // and trigger.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                // These binding paths resolve against each row's BindingContext, which is the item
                // shown in that row.
                label.SetBinding(Label.TextColorProperty, "FontColor");
                label.SetBinding(Label.TextProperty, "Content");
                label.SetBinding(Label.FontAttributesProperty, "FontAttributes");
                // Proportional flags with a width and height of 1 make the label fill the whole
                // 30-unit row.
                AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, .5, 1, 1));
                AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.All);

                // The command receives the string "True", not a bool.
                var tap = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1,
                    CommandParameter = "True"
                };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectionCommand");

                return new ViewCell
                {
                    View = new AbsoluteLayout
                    {
                        Children =
                        {
                            label
                        },
                        HeightRequest = 30,
                        VerticalOptions = LayoutOptions.Center,
                        GestureRecognizers =
                        {
                            tap
                        },
                        Triggers =
                        {
                            new DataTrigger(typeof(AbsoluteLayout))
                            {
                                // The highlight color is read from the application resources each
                                // time a cell is built, so that key must exist by then.
                                Binding = new Binding("Selected"),
                                Value = "True",
                                Setters =
                                {
                                    new Setter { Property = BackgroundColorProperty, Value = Application.Current.Resources["AppColor30Lum10"]}
                                }
                            }
                        }
                    }
                };
            });
        }
    }
}
