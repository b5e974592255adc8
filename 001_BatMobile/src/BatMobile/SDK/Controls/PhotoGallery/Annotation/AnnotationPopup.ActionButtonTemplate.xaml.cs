 /*
  * Builds, in code, the view tree for one annotation action button: a ContentButton whose Command
  * binds to the context's Command, wrapping a gray Frame that holds a Font Awesome icon label
  * bound to Icon. A data trigger dims the icon while the button is disabled. Styles and colors
  * come from FindStaticResource, which checks the page's resources before the application's.
  */
 using SolbeRia.XForms.SDK.Controls.Buttons;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using SolbeRia.Annotations.Tools;
using SolbeRia.XForms.SDK.Behaviors;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    public partial class AnnotationPopup : PopupPageBase
    {
        #region DataTemplateLoader

        private object LoadActionButtonTemplate()
        {
            var globalButton = new ContentButton {StyleId = "GlobalButton"};

            globalButton.ClickedFirstChildBackgroundColor = (Color) FindStaticResource("ClickedColor");
            // The path is relative, so it resolves against whatever BindingContext the button
            // later receives, which must expose a Command property.
            globalButton.SetBinding(ContentButton.CommandProperty, nameof(AnnotationActionViewModel.Command));

            globalButton.Style = (Xamarin.Forms.Style) FindStaticResource("heightWidthButton");
            globalButton.SetValue(Xamarin.Forms.View.MarginProperty, new Xamarin.Forms.Thickness(5.0));
            globalButton.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);

            var buttonFrame = new Frame();
            buttonFrame.BackgroundColor = (Xamarin.Forms.Color) FindStaticResource("BackgroundSelectionComponentGray");
            buttonFrame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Xamarin.Forms.Thickness(5.0));

            var iconLabel = new AwesomeLabel();
            iconLabel.SetValue(Xamarin.Forms.Grid.RowProperty, 0);
            iconLabel.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Regular);
            iconLabel.Style = (Xamarin.Forms.Style) FindStaticResource("fontsizeLabel");
            iconLabel.SetBinding(Xamarin.Forms.Label.TextProperty, nameof(AnnotationActionViewModel.Icon));
            iconLabel.TextColor = (Xamarin.Forms.Color) FindStaticResource("FrontLightGray");

            // The binding's source is the button itself rather than the BindingContext, so the
            // trigger follows the button's IsEnabled; when it becomes true again, the label
            // returns to FrontLightGray.
            var dataTrigger = new DataTrigger(typeof(AwesomeLabel)) { Binding = new Binding("IsEnabled", source: globalButton), Value = "False" };
            var setter = new Setter {Property = Xamarin.Forms.Label.TextColorProperty};
            setter.Value = FindStaticResource("FrontDisabledLightGray");
            dataTrigger.Setters.Add(setter);
            iconLabel.Triggers.Add(dataTrigger);
            buttonFrame.Content = iconLabel;
            globalButton.SetValue(Xamarin.Forms.ContentView.ContentProperty, buttonFrame);

            return globalButton;
        }

        private object FindStaticResource(string key)
        {
            // Page resources take precedence, so a key defined here overrides the application-wide
            // value.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // The indexer throws if neither dictionary has the key.
            return Application.Current.Resources[key];
        }

        #endregion
    }
}
