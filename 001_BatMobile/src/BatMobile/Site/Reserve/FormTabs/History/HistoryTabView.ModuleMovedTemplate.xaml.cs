/*
 * Builds, in code, the list template for a history entry in which a user moved something to a
 * module. It has a 50-wide column with the bound avatar and a timeline piece, and a content column
 * with a date label and a one-line title. The title joins the user's name, a localized phrase and
 * the module name. Styles and the margin come from FindResource.
 */
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.History
{
	public partial class HistoryTabView:ContentView
	{
		private DataTemplate CreateModuleMovedTemplate()
		{
			// The factory runs once per displayed item, so each item gets its own controls, and
			// every binding resolves against that item's binding context.
			return new DataTemplate(() =>
			{
				var grid = new Grid { ColumnSpacing = 10d };
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
				// A column with no width set defaults to star sizing, so the content takes all
				// space left after the fixed avatar column.
				grid.ColumnDefinitions.Add(new ColumnDefinition());

				var avatarColumn = new StackLayout { Spacing = 5d };
				Grid.SetColumn(avatarColumn, 0);

				var avatar = new AvatarFrame();
				avatar.SetBinding(AvatarFrame.AvatarPathProperty, "Avatar");
				avatar.SetBinding(AvatarFrame.IsLoadingProperty, "IsAvatarLoading");
				avatar.SetBinding(AvatarFrame.PlaceholderProperty, "Initiales");
				avatarColumn.Children.Add(avatar);

				var timeLine = new ContentView { Style = (Style)FindResource("timeLinePortion") };
				avatarColumn.Children.Add(timeLine);

				grid.Children.Add(avatarColumn);

				var contentColumn = new StackLayout
				{
					Spacing = 0d,
					VerticalOptions = LayoutOptions.StartAndExpand
				};
				Grid.SetColumn(contentColumn, 1);

				var dateLabel = new Label();
				dateLabel.SetBinding(Label.TextProperty, "DateIndicator");
				dateLabel.Style = (Style)FindResource("dateIndicator");
				contentColumn.Children.Add(dateLabel);

				var titleLabel = new Label();
				titleLabel.Margin = (Thickness)FindResource("lastElementMargin");
				titleLabel.Style = (Style)FindResource("elemTitle");

				var formattedText = new FormattedString();

				var userSpan = new Span { Style = (Style)FindResource("userName") };
				userSpan.SetBinding(Span.TextProperty, "FullName");
				formattedText.Spans.Add(userSpan);

				var movedSpan = new Span();
				var movedText = new LocExtension
				{
					Dict = "Wording.Business",
					Assembly = "BatMobile",
					Text = "userMovedDefectTo"
				};
				// The extension is asked for a binding, with no service provider, and that binding
				// sets the span's text instead of a plain string.
				movedSpan.SetBinding(Span.TextProperty, ((IMarkupExtension<BindingBase>)movedText).ProvideValue(null));
				formattedText.Spans.Add(movedSpan);

				var moduleSpan = new Span();
				moduleSpan.SetBinding(Span.TextProperty, "ModuleName");
				formattedText.Spans.Add(moduleSpan);

				titleLabel.FormattedText = formattedText;
				contentColumn.Children.Add(titleLabel);

				grid.Children.Add(contentColumn);

				return grid;
			});
		}

		/// <summary>
		/// The view's own resources win over application ones for the same key. On a miss in both,
		/// this returns null: a Style cast then gives no style, but the Thickness cast for the
		/// title margin throws.
		/// </summary>
		private object FindResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
