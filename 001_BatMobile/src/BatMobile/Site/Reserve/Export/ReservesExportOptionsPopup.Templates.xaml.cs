/*
 * Builds in code the visual templates for the export options popup: a control template for section
 * headers and a data template for option items. Both read colors through GetResourceColor, which
 * checks the page's resources, then the application's, and falls back to Color.Default. The header
 * template reads IsExpanded from the templated parent's binding context to swap its arrow glyph.
 * The item template reads ValueToDisplay and IsSelected from each item. CloseExportPopupAsync
 * hands this page to the shared DisplayPopupService instance to close it.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Export
{
    public partial class ReservesExportOptionsPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        /// <summary>
        /// Closing goes only through the shared popup service, passing this page as the popup to
        /// remove.
        /// </summary>
        private async Task CloseExportPopupAsync()
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
        }

        /// <summary>
        /// Page-level keys win over application-level ones. A key found in neither, or found but
        /// not holding a Color, yields Color.Default.
        /// </summary>
        private Color GetResourceColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value) && value is Color color)
                return color;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue) && appValue is Color appColor)
                return appColor;
            return Color.Default;
        }

        private ControlTemplate CreateSectionHeaderTemplate()
        {
            // The factory runs once for each templated header, so the colors are read from
            // resources when each header is built.
            return new ControlTemplate(() =>
            {
                var frame = new Frame
                {
                    Padding = new Thickness(20, 10),
                    CornerRadius = 5,
                    BackgroundColor = GetResourceColor("BackgroundColor")
                };

                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The presenter shows the header's own content and expands to fill the row, which
                // leaves the arrow at the right end.
                stack.Children.Add(new ContentPresenter
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                var arrow = new AwesomeLabel
                {
                    Text = "\uf077",
                    TextColor = GetResourceColor("AppColorLum030"),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(AwesomeLabel)),
                    HorizontalOptions = LayoutOptions.End
                };
                arrow.AwesomeType = FontAwesomeTypes.Light;

                // The binding goes through the templated parent's BindingContext, so it reads that
                // section's IsExpanded, not a property of the frame. When the trigger matches, the
                // setter replaces the arrow text; otherwise the text from the initializer stays.
                var expandedTrigger = new DataTrigger(typeof(AwesomeLabel))
                {
                    Binding = new Binding("BindingContext.IsExpanded", source: RelativeBindingSource.TemplatedParent),
                    Value = "True"
                };
                expandedTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextProperty,
                    Value = "\uf078"
                });
                arrow.Triggers.Add(expandedTrigger);

                stack.Children.Add(arrow);
                frame.Content = stack;
                return frame;
            });
        }

        private DataTemplate CreateOptionItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Padding = new Thickness(10),
                    Margin = new Thickness(2),
                    CornerRadius = 5
                };

                // An unselected frame gets no background here, while a selected one takes
                // AppColor.
                var frameSelectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                frameSelectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = GetResourceColor("AppColor")
                });
                frame.Triggers.Add(frameSelectedTrigger);

                var label = new Label
                {
                    MaxLines = 1,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, new Binding("ValueToDisplay"));

                // Selected items switch to white text.
                var labelSelectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                labelSelectedTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = Color.White
                });
                label.Triggers.Add(labelSelectedTrigger);

                frame.Content = label;
                return frame;
            });
        }
    }
}
