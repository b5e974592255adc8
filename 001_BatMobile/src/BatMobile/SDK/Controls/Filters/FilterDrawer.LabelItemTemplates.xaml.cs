/*
 * Builds the row templates for the filter drawer's item list. Each row is a white check box bound
 * to the item's IsChecked, beside a full-width button whose label shows the bound text and whose
 * tap runs the item's SwitchIsCheckedCommand. The two templates differ only in the property path
 * used for the label text.
 */
namespace BatMobile.SDK.Controls.Filters
{
	using BatMobile.SDK.Loc;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using SolbeRia.XForms.SDK.Controls.FontAwesome;
	using SolbeRia.XForms.SDK.Controls.Buttons;
	using SolbeRia.XForms.SDK.Converters;

	public partial class FilterDrawer : Drawer
	{
		protected DataTemplate LabelItemTemplate
		{
			// The getter returns a new DataTemplate on every access.
			get { return new DataTemplate(() => CreateCheckItem("Label")); }
		}

		protected DataTemplate VisualLabelItemTemplate
		{
			get { return new DataTemplate(() => CreateCheckItem("VisualLabel")); }
		}

		private static View CreateCheckItem(string labelPath)
		{
			var item = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};

			var checkBox = new CheckBox
			{
				Color = Color.White
			};
			checkBox.SetBinding(CheckBox.IsCheckedProperty, "IsChecked");
			item.Children.Add(checkBox);

			var button = new ContentButton
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Tapping the label runs the item's command rather than changing the check box, so the
			// check box changes only through its IsChecked binding.
			button.SetBinding(ContentButton.CommandProperty, "SwitchIsCheckedCommand");

			var label = new Label
			{
				FontSize = new OnIdiom<double> { Phone = 18, Tablet = 21 },
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			// The path is resolved against each item's binding context, so the item type needs a
			// property with this name.
			label.SetBinding(Label.TextProperty, labelPath);

			button.Content = label;
			item.Children.Add(button);

			return item;
		}
	}
}
