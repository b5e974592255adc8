/*
 * Builds the colour-swatch template for the annotation popup: each swatch is a tappable button
 * whose command, command parameter, fill colour, selection ring and dimming all come from
 * bindings. Resources used by the template are looked up on the popup first and then in the
 * application's resources.
 */
using Rg.Plugins.Popup.Services;
using SolbeRia.Annotations.Tools;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SkiaSharp;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    public partial class AnnotationPopup : PopupPageBase
    {
        // Template for one colour swatch, bound to an AnnotationColorToolViewModel.
        private DataTemplate CreateColorToolTemplate()
        {
            // The factory runs once per item, so each swatch gets its own controls and triggers,
            // and the disabled trigger can point at that swatch's own button.
            return new DataTemplate(() =>
            {
                var colorButton = new ContentButton
                {
                    StyleId = "colorButton",
                    HeightRequest = 30d,
                    WidthRequest = 50d
                };
                colorButton.SetBinding(ContentButton.CommandProperty, new Binding("Command"));
                // A tap passes the item's Value to the command, and the inner frame's fill colour
                // is converted from that same Value.
                colorButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("Value"));

                var layout = new AbsoluteLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var selectionFrame = new Frame
                {
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.Transparent,
                    CornerRadius = 18f,
                    HasShadow = false,
                    Padding = new Thickness(6d)
                };
                // Proportional bounds of 0,0,1,1 with All flags stretch the frame over the whole
                // layout.
                AbsoluteLayout.SetLayoutBounds(selectionFrame, new Rectangle(0d, 0d, 1d, 1d));
                AbsoluteLayout.SetLayoutFlags(selectionFrame, AbsoluteLayoutFlags.All);

                var selectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                // While IsSelected matches, the transparent border turns AppColor, drawing a ring
                // around the coloured frame, which sits inside 6 units of padding.
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = FindResource("AppColor")
                });
                selectionFrame.Triggers.Add(selectedTrigger);

                var coloredFrame = new Frame
                {
                    StyleId = "coloredFrame",
                    CornerRadius = 12f,
                    Padding = new Thickness(0d)
                };
                // skColorConverter turns the bound Value into the frame's background colour.
                coloredFrame.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Value", converter: (IValueConverter)FindResource("skColorConverter")));

                // The source is the button, not the item, so the 0.2 opacity follows the button's
                // IsEnabled state.
                var disabledTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsEnabled", source: colorButton),
                    Value = "False"
                };
                disabledTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.OpacityProperty,
                    Value = 0.2
                });
                coloredFrame.Triggers.Add(disabledTrigger);

                selectionFrame.Content = coloredFrame;
                layout.Children.Add(selectionFrame);
                colorButton.Content = layout;
                return colorButton;
            });
        }

        /// <summary>
        /// The popup's own dictionary is searched with TryGetValue, while the application
        /// dictionary is indexed directly; with no current application the result is null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current?.Resources[key];
        }
    }
}
