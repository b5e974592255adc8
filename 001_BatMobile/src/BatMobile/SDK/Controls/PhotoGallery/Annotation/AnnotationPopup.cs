/*
 * Builds in code the tool button used by the annotation popup: a ContentButton holding a Frame
 * that holds an icon label, with the command, icon and selection state bound from the binding
 * context. Every resource comes from FindResource, which checks parentValues in order before the
 * application resources.
 */
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
	public partial class AnnotationPopup : PopupPageBase
	{
		private sealed partial class ToolButtonTemplate
		{
			// The elements above the template, searched for resources before the application (none when built in code).
			internal object[] parentValues;

			internal object LoadDataTemplate ()
			{
				var globalButton = new ContentButton ();
				var nameScope = new NameScope ();
				// Gives the button its own name scope so the name "GlobalButton" resolves inside
				// this template instance.
				NameScope.SetNameScope (globalButton, nameScope);
				((INameScope)nameScope).RegisterName ("GlobalButton", globalButton);
				if (globalButton.StyleId == null)
					globalButton.StyleId = "GlobalButton";

				// Color is a struct, so a missing key makes this unboxing cast throw.
				globalButton.ClickedFirstChildBackgroundColor = (Color)FindResource ("ClickedColor");
				globalButton.SetBinding (ContentButton.CommandProperty, new Binding ("Command"));
				globalButton.Style = (Style)FindResource ("heightWidthButton");
				globalButton.Margin = new Thickness (5);
				globalButton.VerticalOptions = LayoutOptions.CenterAndExpand;

				var frame = new Frame {
					BackgroundColor = (Color)FindResource ("BackgroundSelectionComponentGray"),
					Padding = new Thickness (5)
				};
				// While the bound IsSelected matches "True", the frame background switches to the
				// resource AppColor.
				var selectedTrigger = new DataTrigger (typeof (Frame)) {
					Binding = new Binding ("IsSelected"),
					Value = "True"
				};
				selectedTrigger.Setters.Add (new Setter {
					Property = VisualElement.BackgroundColorProperty,
					Value = FindResource ("AppColor")
				});
				frame.Triggers.Add (selectedTrigger);

				var iconLabel = new AwesomeLabel ();
				Grid.SetRow (iconLabel, 0);
				iconLabel.AwesomeType = FontAwesomeTypes.Fa;
				iconLabel.Style = (Style)FindResource ("fontsizeLabel");
				iconLabel.SetBinding (Label.TextProperty, new Binding ("Icon"));
				iconLabel.TextColor = (Color)FindResource ("FrontLightGray");

				frame.Content = iconLabel;
				globalButton.Content = frame;
				return globalButton;
			}

			private object FindResource (string key)
			{
				if (parentValues != null) {
					// The first match wins. For example, if an element's Resources and a later
					// dictionary both hold "AppColor", the element's value is returned.
					foreach (var parent in parentValues) {
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue (key, out var elementValue))
							return elementValue;
						if (parent is ResourceDictionary dictionary && dictionary.TryGetValue (key, out var dictionaryValue))
							return dictionaryValue;
					}
				}
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue (key, out var applicationValue))
					return applicationValue;
				// A missing key yields null. The Style casts then pass null on, while the Color
				// casts fail.
				return null;
			}
		}
	}
}
