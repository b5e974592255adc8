/*
 * Builds in code the view for one history entry: a grid with an avatar and a timeline segment in a
 * narrow left column, and a date, a title and a remove button on the right. Displayed values come
 * from bindings on the item's binding context, and styles are looked up as dynamic resources by
 * key.
 */
using System;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.History
{
	public partial class HistoryTabView : ContentView
	{
		private sealed partial class HistoryElementTemplate
		{
			/// <summary>
			/// Each call builds and returns a new element tree, so no controls are shared between
			/// entries.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var rootGrid = new Grid { ColumnSpacing = 10d };
				rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50d) });
				// A ColumnDefinition with no width defaults to star sizing, so this column takes
				// all width left after the fixed 50-unit avatar column.
				rootGrid.ColumnDefinitions.Add(new ColumnDefinition());

				var avatarColumn = new StackLayout { Spacing = 5d };
				Grid.SetColumn(avatarColumn, 0);

				var avatar = new AvatarFrame();
				avatar.SetBinding(AvatarFrame.AvatarPathProperty, "Avatar");
				avatar.SetBinding(AvatarFrame.IsLoadingProperty, "IsAvatarLoading");
				avatar.SetBinding(AvatarFrame.PlaceholderProperty, "Initiales");
				avatarColumn.Children.Add(avatar);

				var timeLine = new ContentView();
				// The timeline segment has no content; its look comes only from the
				// "timeLinePortion" style.
				timeLine.SetDynamicResource(VisualElement.StyleProperty, "timeLinePortion");
				avatarColumn.Children.Add(timeLine);

				rootGrid.Children.Add(avatarColumn);

				var detailColumn = new StackLayout
				{
					Spacing = 0d,
					VerticalOptions = LayoutOptions.StartAndExpand
				};
				Grid.SetColumn(detailColumn, 1);

				var dateLabel = new Label();
				dateLabel.SetBinding(Label.TextProperty, "DateIndicator");
				dateLabel.SetDynamicResource(VisualElement.StyleProperty, "dateIndicator");
				detailColumn.Children.Add(dateLabel);

				var titleLabel = new Label();
				titleLabel.SetDynamicResource(VisualElement.StyleProperty, "elemTitle");
				titleLabel.Margin = new Thickness(0d, 0d, 0d, 4d);

				var titleText = new FormattedString();
				var nameSpan = new Span();
				nameSpan.SetDynamicResource(Span.StyleProperty, "userName");
				nameSpan.SetBinding(Span.TextProperty, "FullName");
				titleText.Spans.Add(nameSpan);

				var intituleSpan = new Span();
				// The format string puts one space before the intitule, so the title reads as the
				// name, a space, then the intitule.
				intituleSpan.SetBinding(Span.TextProperty, "Intitule", stringFormat: " {0}");
				titleText.Spans.Add(intituleSpan);

				titleLabel.FormattedText = titleText;
				detailColumn.Children.Add(titleLabel);

				var removeButton = new ContentButton();
				// CanRemove drives both flags, so an entry that cannot be removed hides the button
				// rather than showing it disabled.
				removeButton.SetBinding(VisualElement.IsEnabledProperty, "CanRemove");
				removeButton.SetBinding(VisualElement.IsVisibleProperty, "CanRemove");
				removeButton.SetBinding(ContentButton.CommandProperty, "RemoveCommand");
				removeButton.ClickedTextColor = Color.LightGray;
				removeButton.SetDynamicResource(View.MarginProperty, "lastElementMargin");

				var removeContent = new StackLayout { Orientation = StackOrientation.Horizontal };

				var trashIcon = new AwesomeLabel
				{
					Text = "\uf2ed",
					TextColor = Color.FromRgb(48, 48, 48),
					FontSize = 13d,
					AwesomeType = FontAwesomeTypes.Light,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center
				};
				removeContent.Children.Add(trashIcon);

				var deleteLabel = new Label();
				var deleteText = new LocExtension
				{
					Dict = "Wording.Skeleton",
					Assembly = "BatMobile",
					Text = "deleteRelance"
				};
				// The localization extension is run directly with a null service provider to get a
				// binding for the "deleteRelance" text, which the label then follows.
				deleteLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)deleteText).ProvideValue(null));
				deleteLabel.FontSize = 13d;
				removeContent.Children.Add(deleteLabel);

				removeButton.Content = removeContent;
				detailColumn.Children.Add(removeButton);

				rootGrid.Children.Add(detailColumn);

				return rootGrid;
			}
		}
	}
}
