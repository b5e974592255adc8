/*
 * Builds the item template for a list of delay modes in code, drawing each mode as a rounded
 * radio-style button that wraps a label. Each item binds to a mode's ModeName and IsSelected, and
 * selection restyles both the label and the button. Tapping an item calls SelectDelayModeCommand
 * on this view's own binding context. Styles and colors are found by key, first in ancestor
 * resources and then in the application's.
 */
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Customizing
{
    public partial class MinuteCustomizingSettingsView : ContentView
    {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ContentView @this;
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MinuteCustomizingSettingsView));
            
            // The template's command binding uses this field as its source, so it has to be filled
            // before items are created.
            @this = ((global::Xamarin.Forms.ContentView)(this.FindByName("this")));
        }

        private DataTemplate CreateDelayModeTemplate()
        {
            return new DataTemplate(() =>
            {
                var modeLabel = new Label
                {
                    Style = (Style)GetStaticResource("radioButtonLabel")
                };
                modeLabel.SetBinding(Label.TextProperty, "ModeName");
                // The trigger applies while the item's IsSelected matches "True", turning the
                // label white and bold.
                modeLabel.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True",
                    Setters =
                    {
                        new Setter { Property = Label.TextColorProperty, Value = Color.White },
                        new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                    }
                });

                var modeButton = new RoundedButton
                {
                    Style = (Style)GetStaticResource("radioButton")
                };
                // Each item's binding context is its mode, so the command is reached through the
                // view's BindingContext via @this; "." then passes that mode item as the
                // parameter.
                modeButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.SelectDelayModeCommand", source: @this));
                modeButton.SetBinding(ContentButton.CommandParameterProperty, ".");
                modeButton.SetValue(RoundedButton.BackgroundColorProperty, Color.White);
                modeButton.SetValue(View.MarginProperty, new Thickness(0, 0, 6, 3));
                modeButton.Triggers.Add(new DataTrigger(typeof(RoundedButton))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True",
                    Setters =
                    {
                        new Setter { Property = RoundedButton.BackgroundColorProperty, Value = GetStaticResource("AppColor") },
                        new Setter { Property = RoundedButton.BorderColorProperty, Value = GetStaticResource("AppColor") }
                    }
                });
                // The label becomes the button's content, so taps on the text reach the button.
                modeButton.SetValue(ContentView.ContentProperty, modeLabel);

                var container = new ContentView();
                container.SetValue(ContentView.ContentProperty, modeButton);
                return container;
            });
        }

        private object GetStaticResource(string key)
        {
            // Walks up from this view through each Parent, and the nearest dictionary holding the
            // key wins.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visualElement && visualElement.Resources != null && visualElement.Resources.TryGetValue(key, out var value))
                    return value;
            }
            // Reached only when no ancestor element holds the key.
            return Application.Current.Resources[key];
        }
    }
}
