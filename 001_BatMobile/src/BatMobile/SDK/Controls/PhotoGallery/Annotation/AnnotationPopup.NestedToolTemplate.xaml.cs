/*
 * Builds in code the view for one tool in the annotation popup's tool list. It is a button whose
 * command and parameter come from the item's Command and Value, wrapping a frame that holds an
 * icon label bound to Icon. While IsSelected holds, a data trigger gives the frame the app colour.
 * Styles and colours are found by key, first in parentValues, then in the application's resources.
 */
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    public partial class AnnotationPopup : PopupPageBase
    {
        private sealed partial class ToolTemplate
        {
            // The elements above the template, searched for resources before the application (none when built in code).
            internal object[] parentValues;

            /// <summary>
            /// Each call returns a new control tree, so items never share instances.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var toolButton = new ContentButton();
                toolButton.SetBinding(ContentButton.CommandProperty, new Binding("Command"));
                toolButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("Value"));
                // The casts throw if a key maps to a resource of another type.
                toolButton.Style = (Style)FindResource("heightWidthButton");
                toolButton.Margin = new Thickness(5.0);
                toolButton.VerticalOptions = LayoutOptions.CenterAndExpand;

                var toolFrame = new Frame
                {
                    BackgroundColor = (Color)FindResource("BackgroundComponent"),
                    Padding = new Thickness(5.0)
                };

                // When IsSelected stops matching, the trigger reverts the frame to its
                // BackgroundComponent colour.
                var selectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = FindResource("AppColor")
                });
                toolFrame.Triggers.Add(selectedTrigger);

                var iconLabel = new AwesomeLabel();
                iconLabel.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
                iconLabel.Style = (Style)FindResource("fontsizeLabel");
                iconLabel.SetBinding(Label.TextProperty, new Binding("Icon"));
                iconLabel.TextColor = (Color)FindResource("FrontLightGray");

                toolFrame.Content = iconLabel;
                toolButton.Content = toolFrame;
                return toolButton;
            }

            /// <summary>
            /// The first VisualElement in parentValues whose dictionary has the key wins, and other
            /// entries are skipped. Failing that, the application dictionary is used, and its
            /// indexer throws KeyNotFoundException for a missing key.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
