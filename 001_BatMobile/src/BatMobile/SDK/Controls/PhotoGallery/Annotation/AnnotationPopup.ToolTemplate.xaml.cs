/*
 * Builds in code the view for one annotation tool: a button that runs the bound item's Command
 * with its Value, wrapping a gray frame that turns AppColor while the item's IsSelected is true
 * and holds a font icon bound to Icon.
 */
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    public partial class AnnotationPopup
    {
        /// <summary>
        /// A new tree is built on each call, and its bindings resolve against whatever
        /// BindingContext the caller gives it.
        /// </summary>
        private static View LoadToolTemplate()
        {
            var toolButton = new ContentButton();
            toolButton.SetBinding(ContentButton.CommandProperty, "Command");
            toolButton.SetBinding(ContentButton.CommandParameterProperty, "Value");
            // Dynamic resources are looked up by key at runtime, so the style follows later
            // changes to the resource dictionaries.
            toolButton.SetDynamicResource(VisualElement.StyleProperty, "heightWidthButton");
            toolButton.Margin = new Thickness(5);
            toolButton.VerticalOptions = LayoutOptions.CenterAndExpand;

            var toolFrame = new Frame();
            toolFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundSelectionComponentGray");
            toolFrame.Padding = new Thickness(5);

            // While the bound IsSelected matches, the setter replaces the frame's background; when
            // it no longer matches, the gray resource applies again.
            var selectedTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("IsSelected"),
                Value = "True"
            };
            selectedTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = new DynamicResource("AppColor")
            });
            toolFrame.Triggers.Add(selectedTrigger);

            var iconLabel = new AwesomeLabel();
            iconLabel.AwesomeType = (FontAwesomeTypes)1;
            iconLabel.SetDynamicResource(VisualElement.StyleProperty, "fontsizeLabel");
            iconLabel.SetBinding(Label.TextProperty, "Icon");
            iconLabel.SetDynamicResource(Label.TextColorProperty, "FrontLightGray");
            iconLabel.HorizontalTextAlignment = TextAlignment.Center;
            iconLabel.VerticalTextAlignment = TextAlignment.Center;

            toolFrame.Content = iconLabel;
            // Nesting is button, then frame, then label.
            toolButton.Content = toolFrame;
            return toolButton;
        }
    }
}
