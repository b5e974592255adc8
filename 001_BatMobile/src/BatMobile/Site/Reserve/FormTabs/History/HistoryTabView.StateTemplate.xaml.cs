/*
 * Builds, in code, the visual tree for one state-history entry: a fixed-width left column holding
 * the avatar and a timeline strip, and a right column holding a date label over a formatted title.
 * Every binding is by property name against the item's binding context, and styles, the margin and
 * the converter come from FindResource.
 */
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.FormTabs.History
{
	public partial class HistoryTabView : ContentView
	{
		private sealed partial class StateHistoryItemTemplate
		{
			/// <summary>
			/// Searched in array order by FindResource, so an earlier element's resource wins over
			/// a later one with the same key; null skips straight to application resources.
			/// </summary>
			internal object[] parentValues;

			internal object LoadDataTemplate()
			{
				// Column 0 is fixed at 50 units for the avatar strip; the second column's default
				// width takes the remaining space.
				var grid = new Grid { ColumnSpacing = 10d };
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
				grid.ColumnDefinitions.Add(new ColumnDefinition());

				var timeLine = new StackLayout { Spacing = 5d };
				Grid.SetColumn(timeLine, 0);

				var avatar = new AvatarFrame();
				avatar.SetBinding(AvatarFrame.AvatarPathProperty, "Avatar");
				avatar.SetBinding(AvatarFrame.IsLoadingProperty, "IsAvatarLoading");
				avatar.SetBinding(AvatarFrame.PlaceholderProperty, "Initiales");
				timeLine.Children.Add(avatar);

				var timeLinePortion = new ContentView
				{
					Style = (Style)FindResource("timeLinePortion")
				};
				timeLine.Children.Add(timeLinePortion);
				grid.Children.Add(timeLine);

				var content = new StackLayout
				{
					Spacing = 0d,
					VerticalOptions = LayoutOptions.StartAndExpand
				};
				Grid.SetColumn(content, 1);

				var dateLabel = new Label();
				dateLabel.SetBinding(Label.TextProperty, "DateIndicator");
				dateLabel.Style = (Style)FindResource("dateIndicator");
				content.Children.Add(dateLabel);

				// The "lastElementMargin" key must resolve, because unboxing a null lookup result
				// into Thickness throws.
				var titleLabel = new Label
				{
					LineHeight = 1.2,
					Margin = (Thickness)FindResource("lastElementMargin"),
					Style = (Style)FindResource("elemTitle")
				};

				// Spans render in insertion order: user name, then the title text, then the state
				// name.
				var formatted = new FormattedString();

				var userSpan = new Span
				{
					Style = (Style)FindResource("userName")
				};
				userSpan.SetBinding(Span.TextProperty, "FullName");
				formatted.Spans.Add(userSpan);

				var titleSpan = new Span();
				titleSpan.SetBinding(Span.TextProperty, "Intitule");
				formatted.Spans.Add(titleSpan);

				var stateSpan = new Span
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = 16
				};
				stateSpan.SetBinding(Span.TextDecorationsProperty, "LinkDecorations");
				stateSpan.SetBinding(Span.TextProperty, "StateName");
				// The converter resource maps the item's State value to the span's colour.
				stateSpan.SetBinding(Span.TextColorProperty, new Binding("State", converter: (IValueConverter)FindResource("stateToColorConverter")));

				// Only the state span carries the tap recognizer, so tapping it runs the item's
				// LinkCommand.
				var linkTap = new TapGestureRecognizer();
				linkTap.SetBinding(TapGestureRecognizer.CommandProperty, "LinkCommand");
				stateSpan.GestureRecognizers.Add(linkTap);
				formatted.Spans.Add(stateSpan);

				titleLabel.FormattedText = formatted;
				content.Children.Add(titleLabel);
				grid.Children.Add(content);
				return grid;
			}

			/// <summary>
			/// Returns the first match from parentValues, then from application resources,
			/// otherwise null.
			/// </summary>
			object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
							return value;
					}
				}
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;
				return null;
			}
		}
	}
}
