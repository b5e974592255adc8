/*
 * Builds in code the view for one secondary action in the annotation popup: a ContentButton
 * holding a padded Frame that holds a FontAwesome icon label. The view binds to an item's Icon,
 * IsTextIcon, IsActivated and Command properties, and takes its style and colors from application
 * resources.
 */
using Rg.Plugins.Popup.Pages;
using SolbeRia.Annotations.Tools;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
	public partial class AnnotationPopup : PopupPageBase
	{
		private sealed class SecondaryActionTemplate
		{
			internal object LoadDataTemplate()
			{
				var iconLabel = new AwesomeLabel();
				iconLabel.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
				iconLabel.Style = GetResource<Style>("fontsizeLabel");
				iconLabel.SetBinding(Label.TextProperty, "Icon");
				iconLabel.TextColor = GetResource<Color>("FrontLightGray");
				iconLabel.HorizontalTextAlignment = TextAlignment.Center;
				iconLabel.VerticalTextAlignment = TextAlignment.Center;

				// When the bound item's IsTextIcon is true, the icon's font size changes to 24 on
				// phones or 34 on tablets.
				var textIconTrigger = new DataTrigger(typeof(AwesomeLabel))
				{
					Binding = new Binding("IsTextIcon"),
					Value = "True"
				};
				textIconTrigger.Setters.Add(new Setter
				{
					Property = Label.FontSizeProperty,
					Value = (double)new OnIdiom<double> { Phone = 24, Tablet = 34 }
				});
				iconLabel.Triggers.Add(textIconTrigger);

				var frame = new Frame
				{
					BackgroundColor = GetResource<Color>("BackgroundSelectionComponentGray"),
					Padding = new Thickness(5)
				};

				// When the item's IsActivated is true, the frame background changes from the gray
				// resource to the AppColor resource.
				var activatedTrigger = new DataTrigger(typeof(Frame))
				{
					Binding = new Binding("IsActivated"),
					Value = "True"
				};
				activatedTrigger.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = GetResource<Color>("AppColor")
				});
				frame.Triggers.Add(activatedTrigger);
				frame.Content = iconLabel;

				var button = new ContentButton
				{
					StyleId = "SecondaryActionButton",
					ClickedFirstChildBackgroundColor = GetResource<Color>("ClickedColor")
				};
				button.SetBinding(ContentButton.CommandProperty, "Command");
				// Binds the button's visibility to its own IsEnabled, so the button is hidden
				// whenever it is disabled.
				button.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled", source: button));
				button.VerticalOptions = LayoutOptions.CenterAndExpand;
				button.HeightRequest = new OnIdiom<double> { Phone = 40, Tablet = 60 };
				button.WidthRequest = new OnIdiom<double> { Phone = 40, Tablet = 60 };
				button.Content = frame;

				return button;
			}

			private static T GetResource<T>(string key)
			{
				// The resource dictionary indexer throws if the key is missing, and the cast
				// throws if the stored value is not of type T.
				return (T)Application.Current.Resources[key];
			}
		}
	}
}
