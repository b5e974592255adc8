/*
 * Builds in code the view for one subcontractor field: a vertical stack with a name label and a
 * wrapping, disabled value label, both bound to the field's view model. Styles are looked up by
 * key, first in the parent elements' resources and then in the application's.
 */
using BatMobile.Site.Reserve.Forms.Subcontractor;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.FormTabs
{
	public partial class SubcontractorDescriptionTabView : ContentView
	{
		private sealed partial class FieldTemplate
		{
			/// <summary>
			/// Searched in array order, so the first element whose resources hold a key decides
			/// which style applies.
			/// </summary>
			internal object[] parentValues;
			internal SubcontractorDescriptionTabView root;

			internal object LoadDataTemplate()
			{
				var layout = new StackLayout
				{
					Orientation = StackOrientation.Vertical
				};

				var nameLabel = new Label();
				nameLabel.SetBinding(Label.TextProperty, nameof(SubcontractorFieldViewModel.Label));
				// A missing key, or a value that is not a Style, leaves the label unstyled.
				nameLabel.Style = FindResource("fieldName") as Style;
				nameLabel.HeightRequest = 20d;
				layout.Children.Add(nameLabel);

				var contentLabel = new Label();
				contentLabel.SetBinding(Label.TextProperty, nameof(SubcontractorFieldViewModel.ValueToDisplay));
				contentLabel.LineBreakMode = LineBreakMode.WordWrap;
				contentLabel.Style = FindResource("fieldContent") as Style;
				contentLabel.IsEnabled = false;
				contentLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
				layout.Children.Add(contentLabel);

				return layout;
			}

			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						if (parent is VisualElement element
							&& element.Resources != null
							&& element.Resources.TryGetValue(key, out var value))
							return value;
					}
				}

				var application = Application.Current;
				if (application?.Resources != null && application.Resources.TryGetValue(key, out var appValue))
					return appValue;

				return null;
			}
		}
	}
}
