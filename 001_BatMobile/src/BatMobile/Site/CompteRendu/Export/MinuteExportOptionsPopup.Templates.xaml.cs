/*
 * Builds, in code, the templates and helpers a templated popup uses. One is a control template for
 * an expander header whose icon glyph switches while the bound IsExpanded is true. The other is a
 * data template that shows each option as a framed single-line label, recoloured while its item's
 * IsSelected is true. Colours come from FindResource, which checks the page's resources before the
 * application's. CloseAsync hands the page to a shared popup service to dismiss it.
 */
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.Popups;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Export
{
    public partial class MinuteExportOptionsPopup : TemplatedPopupPage
    {
        private async Task CloseAsync()
        {
            await Services.DisplayPopupService.Instance.ClosePopupAsync(this);
        }

        /// <summary>
        /// A key in the page's own dictionary takes precedence. Otherwise the application
        /// dictionary's indexer is used, and it throws for a key it lacks rather than returning
        /// null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private ControlTemplate CreateExpanderHeaderTemplate()
        {
            // The factory runs once per templated control, so each header gets its own trigger,
            // arrow and layout instances.
            return new ControlTemplate(() =>
            {
                // TemplateBinding resolves against the templated parent, so this reads IsExpanded
                // from that parent's BindingContext. While it is true the setter overrides the
                // default glyph set below, and the default returns when the value becomes false.
                var arrowTrigger = new DataTrigger(typeof(AwesomeLabel))
                {
                    Binding = new TemplateBinding("BindingContext.IsExpanded"),
                    Value = true
                };
                arrowTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF078" });

                // The cast unboxes the resource, so the key must map to a Color.
                var arrow = new AwesomeLabel
                {
                    Text = "\uF077",
                    TextColor = (Color)FindResource("AppColorLum030"),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(AwesomeLabel)),
                    AwesomeType = FontAwesomeTypes.Solid,
                    HorizontalOptions = LayoutOptions.End
                };
                arrow.Triggers.Add(arrowTrigger);

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The presenter shows the templated control's own content and expands, pushing the
                // arrow to the row's right end.
                layout.Children.Add(new ContentPresenter { HorizontalOptions = LayoutOptions.FillAndExpand });
                layout.Children.Add(arrow);

                return new Frame
                {
                    Padding = new Thickness(20, 10),
                    CornerRadius = 5,
                    BackgroundColor = (Color)FindResource("BackgroundColor"),
                    Content = layout
                };
            });
        }

        private DataTemplate CreateOptionItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // These bindings resolve against each option item, which therefore needs
                // IsSelected and ValueToDisplay properties.
                var frameTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = true
                };
                frameTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("AppColor") });

                var labelTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = true
                };
                labelTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });

                var label = new Label
                {
                    MaxLines = 1,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, "ValueToDisplay");
                label.Triggers.Add(labelTrigger);

                var frame = new Frame
                {
                    Padding = new Thickness(10),
                    Margin = new Thickness(2),
                    CornerRadius = 5,
                    Content = label
                };
                frame.Triggers.Add(frameTrigger);

                return frame;
            });
        }
    }
}
