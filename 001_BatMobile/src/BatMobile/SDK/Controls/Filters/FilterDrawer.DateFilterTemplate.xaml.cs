/*
 * Builds, in code, the item template for the filter drawer's date filter. Each item gets a
 * checkbox line, hidden for the default item, and below it a from/to pair of date buttons shown
 * when the item's value is a date. Item-level bindings resolve against each item's own context.
 * The date buttons bind through the drawer itself to its BindingContext for dates, reset commands
 * and the picker command. Labels get localized text bindings, and the negation converter is found
 * by searching the element tree and then the application resources.
 */
using System.Linq;
using BatMobile.SDK.Loc;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.Filters {
	public partial class FilterDrawer : Drawer {

		private DataTemplate CreateFilterItemTemplate() {
			return new DataTemplate(() => {
				var root = new StackLayout { Spacing = 0 };

				var checkLine = new StackLayout { Orientation = StackOrientation.Horizontal };
				// The converter is resolved as each item is created, through FindResource; if the
				// key is found nowhere, null is passed as the converter.
				checkLine.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("IsDefaultItem", converter: (IValueConverter)FindResource("negateBooleanConverter")));

				var checkBox = new CheckBox { Color = Color.White };
				checkBox.SetBinding(CheckBox.IsCheckedProperty, "IsChecked");
				checkLine.Children.Add(checkBox);

				var labelButton = new ContentButton {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				// Tapping the label runs the item's SwitchIsCheckedCommand, so the whole line
				// toggles the item, not only the checkbox.
				labelButton.SetBinding(ContentButton.CommandProperty, "SwitchIsCheckedCommand");

				var label = new Label {
					FontSize = new OnIdiom<double> { Phone = 18, Tablet = 21 },
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalTextAlignment = TextAlignment.Center
				};
				label.SetBinding(Label.TextProperty, "Label");
				labelButton.SetValue(ContentView.ContentProperty, label);
				checkLine.Children.Add(labelButton);
				root.Children.Add(checkLine);

				var dateView = new ContentView { Padding = new Thickness(5, 10) };
				dateView.SetBinding(VisualElement.IsVisibleProperty, "IsValueDate");

				var grid = new Grid { HorizontalOptions = LayoutOptions.Center };
				grid.RowDefinitions.Add(new RowDefinition());
				grid.RowDefinitions.Add(new RowDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var fromLabel = new Label { VerticalOptions = LayoutOptions.Center };
				fromLabel.SetBinding(Label.TextProperty, Localized("from"));
				grid.Children.Add(fromLabel, 0, 0);

				// Paths carry the BindingContext prefix because CreateDateButton binds them with
				// the drawer as source, so they resolve on the drawer's context rather than on the
				// item.
				var fromButton = CreateDateButton("BindingContext.FromDate", "BindingContext.ResetFromCommand", "BindingContext.IsFromDateVisible");
				grid.Children.Add(fromButton, 1, 0);

				var toLabel = new Label { VerticalOptions = LayoutOptions.Center };
				toLabel.SetBinding(Label.TextProperty, Localized("to"));
				grid.Children.Add(toLabel, 0, 1);

				var toButton = CreateDateButton("BindingContext.ToDate", "BindingContext.ResetToCommand", "BindingContext.IsToDateVisible");
				grid.Children.Add(toButton, 1, 1);

				dateView.Content = grid;
				root.Children.Add(dateView);

				return root;
			});
		}

		private DateChoiceButton CreateDateButton(string datePath, string resetCommandPath, string isSelectedPath) {
			var button = new DateChoiceButton {
				HorizontalOptions = LayoutOptions.Start,
				WidthRequest = 150
			};
			button.SetValue(DateChoiceButton.CanBeResetProperty, true);
			button.SetValue(DateChoiceButton.DateModeProperty, DateButoirModes.Date);
			// TwoWay writes a date chosen in the button back to the path on the drawer's context,
			// for example its FromDate or ToDate.
			button.SetBinding(DateChoiceButton.DateProperty, new Binding(datePath, BindingMode.TwoWay, source: this));
			button.SetBinding(DateChoiceButton.DefaultValueProperty, new Binding("BindingContext.DefaultValue", source: this));
			button.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.OpenPickerCommand", source: this));
			button.SetBinding(DateChoiceButton.ResetCommandProperty, new Binding(resetCommandPath, source: this));
			button.SetBinding(DateChoiceButton.IsSelectedProperty, new Binding(isSelectedPath, source: this));
			// This binding has no explicit source, so it follows the item's context: a date button
			// is enabled only while its item's IsChecked is true.
			button.SetBinding(VisualElement.IsEnabledProperty, "IsChecked");
			button.SetValue(DateChoiceButton.NotSelectedBackgroundColorProperty, Color.White);
			button.SetBinding(DateChoiceButton.TextProperty, Localized("select"));
			return button;
		}

		private static BindingBase Localized(string text) {
			var extension = new LocExtension {
				Dict = "Wording.Skeleton",
				Assembly = "BatMobile",
				Text = text
			};
			return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
		}

		private object FindResource(string key) {
			// Walks from the drawer up through Parent, returning the first match, so a nearer
			// element's resources win over an ancestor's; application resources are checked last,
			// then null is returned.
			Element element = this;
			while (element != null) {
				if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
					return value;
				element = element.Parent;
			}
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
				return appValue;
			return null;
		}
	}
}
