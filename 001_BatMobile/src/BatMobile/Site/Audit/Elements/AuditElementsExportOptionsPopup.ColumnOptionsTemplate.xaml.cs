/*
 * Builds, in code, the data template for one group of export columns in this popup: a separator
 * line, a header with the group's bound Label followed by " *", a red italic notice, and a
 * multi-select checkbox selector. Each generated view binds to an item that exposes Label,
 * ColumnOptions, SelectedColumnOptions and IsAnySelectedColumns. Styles, colors and the converter
 * come from FindStaticResource, which checks the page's resources before the application's.
 */
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Site.Audit.Elements
{
    public partial class AuditElementsExportOptionsPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        private DataTemplate CreateColumnOptionsTemplate()
        {
            // The factory runs each time the template creates a view, so every group item gets its
            // own controls and bindings.
            return new DataTemplate(() =>
            {
                var root = new StackLayout
                {
                    Spacing = 5d,
                    Margin = new Thickness(0d, 10d, 0d, 0d),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var separator = new BoxView
                {
                    HeightRequest = 1d,
                    WidthRequest = 200d,
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = (Color)FindStaticResource("AppColorLum030")
                };
                root.Children.Add(separator);

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var titleSpan = new Span();
                titleSpan.SetBinding(Span.TextProperty, "Label");
                var formattedTitle = new FormattedString();
                formattedTitle.Spans.Add(titleSpan);
                // A fixed " *" span is appended after the bound label text to mark the group as
                // required.
                formattedTitle.Spans.Add(new Span { Text = " *" });

                var title = new Label
                {
                    Style = (Style)FindStaticResource("formSubtitle"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FormattedText = formattedTitle
                };
                header.Children.Add(title);

                var mandatoryLabel = new Label
                {
                    FontAttributes = FontAttributes.Italic,
                    TextColor = Color.Red,
                    FontSize = 10d,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Localized text is resolved through the markup extension, with its dictionary,
                // assembly and key set directly in code.
                var mandatoryText = new LocExtension
                {
                    Dict = "Wording.Business",
                    Assembly = "BatMobile",
                    Text = "reportMandatoryOption"
                };
                // ProvideValue is called with no service provider to turn the extension into a
                // binding that the label can use.
                mandatoryLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)mandatoryText).ProvideValue(null));
                // The negating converter keeps the notice visible only while IsAnySelectedColumns
                // is false, hiding it once a column is picked.
                mandatoryLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsAnySelectedColumns", converter: (IValueConverter)FindStaticResource("negateBooleanConverter")));
                header.Children.Add(mandatoryLabel);

                root.Children.Add(header);

                var selector = new Selector();
                selector.SetBinding(Selector.ItemsSourceProperty, "ColumnOptions");
                selector.SetBinding(Selector.ItemsSelectedProperty, "SelectedColumnOptions");
                selector.SetValue(Selector.ModeProperty, SelectorMode.CheckBox);
                selector.SetValue(FlexLayout.WrapProperty, FlexWrap.Wrap);
                // A relative basis of 0.5 gives each option half the row width, so with wrapping
                // enabled the options lay out two per row.
                selector.SetValue(Selector.ItemBasisProperty, new FlexBasis(0.5f, true));
                selector.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
                selector.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.Start);
                selector.SetValue(Selector.MultipleSelectionEnabledProperty, true);
                selector.HorizontalOptions = LayoutOptions.FillAndExpand;
                root.Children.Add(selector);

                return root;
            });
        }

        /// <summary>
        /// Returns the value for key from this page's Resources, or otherwise from the current
        /// application's, or null if neither has it.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
