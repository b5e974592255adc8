/*
 * Builds, in code, the view content for two of this popup's templates: a collapsible section
 * header and a selectable option tile. Both use data triggers, so their look follows bound state
 * with no event handling here. Colours are looked up through a helper that checks the popup's own
 * resources before the application's, and closing goes through the shared popup service.
 */
using BatMobile.SDK.Utils;
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Export
{
    public partial class ReservesFicheExportOptionsPopup
    {

        private async Task closePopupAsync() => await DisplayPopupService.Instance.ClosePopupAsync(this);

        /// <summary>
        /// Local resources take priority over application resources; the application dictionary is
        /// indexed directly, so a key missing from both fails here instead of returning null, and
        /// the callers' Color casts also fail if the resource is not a Color.
        /// </summary>
        private object findResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        // Header of the collapsible sections: templated content with a chevron reflecting the expanded state.
        private View createExpanderHeaderContent()
        {
            var chevron = new AwesomeLabel
            {
                Text = "\uF077",
                TextColor = (Color)findResource("AppColorLum030"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(AwesomeLabel)),
                HorizontalOptions = LayoutOptions.End,
            };
            chevron.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);

            // TemplateBinding reads IsExpanded from the templated control's BindingContext, not
            // the header's own. While that value matches, the glyph is swapped, and it reverts
            // when the value stops matching.
            var expandedTrigger = new DataTrigger(typeof(AwesomeLabel))
            {
                Binding = new TemplateBinding("BindingContext.IsExpanded"),
                Value = "True",
            };
            expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF078" });
            chevron.Triggers.Add(expandedTrigger);

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // The presenter shows the header content supplied by the template user and fills the
            // spare width, which keeps the chevron at the right edge.
            layout.Children.Add(new ContentPresenter { HorizontalOptions = LayoutOptions.FillAndExpand });
            layout.Children.Add(chevron);

            return new Frame
            {
                Padding = new Thickness(20, 10),
                CornerRadius = 5,
                BackgroundColor = (Color)findResource("BackgroundColor"),
                Content = layout,
            };
        }

        // Selectable option tile, highlighted when selected.
        private View createChoiceItemContent()
        {
            var frame = new Frame
            {
                Padding = new Thickness(10),
                Margin = new Thickness(2),
                CornerRadius = 5,
            };

            // These bindings resolve against each tile's item. IsSelected drives both the frame
            // and the label triggers, so the background and the white text change together.
            var selectedFrameTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("IsSelected"),
                Value = "True",
            };
            selectedFrameTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = findResource("AppColor"),
            });
            frame.Triggers.Add(selectedFrameTrigger);

            var label = new Label
            {
                MaxLines = 1,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            label.SetBinding(Label.TextProperty, new Binding("ValueToDisplay"));

            var selectedLabelTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsSelected"),
                Value = "True",
            };
            selectedLabelTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            label.Triggers.Add(selectedLabelTrigger);

            frame.Content = label;
            return frame;
        }
    }
}
