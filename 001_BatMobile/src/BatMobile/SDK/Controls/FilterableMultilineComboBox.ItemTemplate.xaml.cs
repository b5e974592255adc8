/*
 * Builds the row template for the combo box's expanded list and looks up the color used to mark a
 * selected row. Each row is an AbsoluteLayout bound to an item exposing SelectionCommand,
 * Selected, FontColor, Content and FontAttributes. A single tap runs SelectionCommand with the
 * string "True", and a data trigger tints the row while Selected matches "True". The color lookup
 * walks up from the control through its parents before falling back to application resources.
 */
using System.Linq;
using BatMobile.SDK.Loc;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
    public partial class FilterableMultilineComboBox : FilterableComboBoxBase
    {
        /// <summary>
        /// Two-way bindable flag, default false, so a binding can both set it and receive changes
        /// written by the control.
        /// </summary>
        public static readonly BindableProperty LineBreaksDisabledProperty = BindableProperty.Create(
            nameof(LineBreaksDisabled),
            typeof(bool),
            typeof(FilterableMultilineComboBox),
            false,
            BindingMode.TwoWay);

        private DataTemplate CreateExpandedListItemTemplate()
        {
            // The factory runs for each realized cell, so every row gets its own layout, tap
            // recognizer and trigger instances.
            return new DataTemplate(() =>
            {
                var itemLayout = new AbsoluteLayout
                {
                    HeightRequest = 30,
                    VerticalOptions = LayoutOptions.Center
                };

                var selectionTap = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1,
                    CommandParameter = "True"
                };
                selectionTap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectionCommand");
                itemLayout.GestureRecognizers.Add(selectionTap);

                // The trigger's Value is the string "True", compared against the item's Selected
                // binding; while it matches, the row takes the resource color, and the background
                // reverts when it stops matching.
                var selectedTrigger = new DataTrigger(typeof(AbsoluteLayout))
                {
                    Binding = new Binding("Selected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = FindStaticResource("AppColor30Lum10")
                });
                itemLayout.Triggers.Add(selectedTrigger);

                var contentLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                contentLabel.SetBinding(Label.TextColorProperty, "FontColor");
                contentLabel.SetBinding(Label.TextProperty, "Content");
                contentLabel.SetBinding(Label.FontAttributesProperty, "FontAttributes");
                // Proportional bounds (0, 0.5, 1, 1) with all flags set make the label fill the
                // row's full width and height, centered vertically.
                AbsoluteLayout.SetLayoutBounds(contentLabel, new Rectangle(0, 0.5, 1, 1));
                AbsoluteLayout.SetLayoutFlags(contentLabel, AbsoluteLayoutFlags.All);
                itemLayout.Children.Add(contentLabel);

                return new ViewCell { View = itemLayout };
            });
        }

        private object FindStaticResource(string key)
        {
            // The first ancestor whose Resources hold the key wins, so nearer dictionaries
            // override outer ones.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visualElement
                    && visualElement.Resources != null
                    && visualElement.Resources.TryGetValue(key, out var value))
                    return value;
            }

            // appValue stays null when there is no current Application, no resource dictionary, or
            // no matching key.
            object appValue = null;
            Application.Current?.Resources?.TryGetValue(key, out appValue);
            return appValue;
        }
    }
}
