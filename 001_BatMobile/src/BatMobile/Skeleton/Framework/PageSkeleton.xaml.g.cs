#pragma warning disable 1591

namespace BatMobile.Skeleton.Framework {
    using Xamarin.Forms;
    using SolbeRia.XForms.SDK.Controls.FontAwesome;
    using SolbeRia.XForms.SDK.Controls.Buttons;
    
    
    public partial class PageSkeleton : global::Xamarin.Forms.ContentPage, IPageSkeleton {
        
        private object LoadDataTemplate() {
            var fontAwesome = new AwesomeLabel();
            fontAwesome.SetBinding(AwesomeLabel.AwesomeTypeProperty, "AwesomeType");
            fontAwesome.SetValue(Label.FontSizeProperty, NAVIGATIONBAR_FASIZE);
            fontAwesome.SetBinding(VisualElement.RotationProperty, "Rotation");
            fontAwesome.SetBinding(Label.TextProperty, "Text");
            fontAwesome.SetBinding(Label.TextColorProperty, "TextColor", BindingMode.OneWay);
            fontAwesome.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
            fontAwesome.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
            fontAwesome.SetValue(View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);
            fontAwesome.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);

            var dataTrigger = new DataTrigger(typeof(AwesomeLabel)) {
                Binding = new Binding("IsEnabled"),
                Value = "False"
            };
            dataTrigger.Setters.Add(new Setter {
                Property = Label.TextColorProperty,
                Value = Color.LightSlateGray
            });
            fontAwesome.Triggers.Add(dataTrigger);

            var button = new ContentButton();
            button.SetValue(ContentButton.ClickedTextColorProperty, Color.Black);
            button.SetBinding(ContentButton.CommandProperty, "Command");
            button.SetBinding(ContentButton.CommandParameterProperty, "CommandParameter");
            button.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            button.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
            button.SetValue(VisualElement.WidthRequestProperty, BUTTON_WIDTH);
            button.SetValue(ContentView.ContentProperty, fontAwesome);
            return button;
        }
    }
}
