/*
 * Builds the data template for the audit plan's tool buttons, creating a fresh set of views for
 * each item whenever the template is realized. Each button shows an icon and caption bound to its
 * item's view model, with a small fixed glyph in the icon's top-right corner. Padding and
 * enablement are bound to the page content rather than the item, so all buttons share them.
 */
using System.Linq;
using BatMobile.Site.Audit.Viewer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Animations;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Behaviors;
using Xamarin.Forms.PancakeView;

namespace BatMobile.Site.Audit.Plan 
{
    public partial class AuditPlanPage
    {
        /// <summary>
        /// The views are created inside the factory lambda, so every realized item gets its own
        /// label and button instances instead of sharing one view tree.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            //data template !
            DataTemplate buttonDataTemplate = new DataTemplate(() =>
            {
                object clickedBackgroundColor;
                // The page's resources are checked first, then the application's; if the key is in
                // neither, the application indexer throws, and a non-Color value makes the later
                // cast fail.
                if (!Resources.TryGetValue("AppColorLum030", out clickedBackgroundColor))
                    clickedBackgroundColor = Application.Current.Resources["AppColorLum030"];

                var iconLabel = new SolbeRia.XForms.SDK.Controls.FontAwesome.AwesomeLabel
                {
                    HorizontalOptions = LayoutOptions.Center,
                    AwesomeType = SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes.Solid,
                    TextColor = Color.White,
                    FontSize = 20,
                    Margin = new Thickness(7.0, 7.0, 7.0, 0.0)
                };
                // Bindings without a source resolve against the item's binding context, here its
                // Icon.
                iconLabel.SetBinding(Label.TextProperty, new Binding(nameof(AuditToolButtonViewModel.Icon)));
                // Bounds (0,0,1,1) with all-proportional flags make the icon fill the whole
                // absolute layout.
                AbsoluteLayout.SetLayoutBounds(iconLabel, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(iconLabel, AbsoluteLayoutFlags.All);

                var plusLabel = new SolbeRia.XForms.SDK.Controls.FontAwesome.AwesomeLabel
                {
                    Text = "\uf067",
                    TextColor = Color.White,
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.End
                };
                // Proportional position (1,0) puts the glyph at the top-right corner, and the -1
                // width and height let it size itself to its content.
                AbsoluteLayout.SetLayoutBounds(plusLabel, new Rectangle(1, 0, -1, -1));
                AbsoluteLayout.SetLayoutFlags(plusLabel, AbsoluteLayoutFlags.PositionProportional);

                var captionLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                    TextColor = Color.White,
                    FontSize = 14
                };
                captionLabel.SetBinding(Label.TextProperty, new Binding(nameof(AuditToolButtonViewModel.Label)));

                var buttonButton = new SolbeRia.XForms.SDK.Controls.Buttons.ContentButton
                {
                    ClickedBackgroundColor = (Color)clickedBackgroundColor,
                    HeightRequest = 60.0,
                    WidthRequest = 60.0,

                    Content = new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Center,
                        Spacing = 5.0,
                        Children =
                        {
                            new AbsoluteLayout
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                Children =
                                {
                                    iconLabel,
                                    plusLabel
                                }
                            },
                            captionLabel
                        }
                    }
                };

                // These bindings set PageContent as their source, so every button follows the same
                // page-level padding and edit permission.
                buttonButton.SetBinding(Xamarin.Forms.Layout.PaddingProperty, new Binding("AuditButtonsPadding", source: PageContent));
                buttonButton.SetBinding(SolbeRia.XForms.SDK.Controls.Buttons.ContentButton.CommandProperty, new Binding(nameof(AuditToolButtonViewModel.Command)));
                // The path goes through PageContent's BindingContext, so enablement comes from the
                // page's view model, not from the item.
                buttonButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.CanProfilEdit", source: PageContent));

                return buttonButton;
            });

            return buttonDataTemplate;
        }
    }
}
