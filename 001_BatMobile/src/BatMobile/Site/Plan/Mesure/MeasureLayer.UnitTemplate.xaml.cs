/*
 * Builds the row template for a list of measurement units, where each row is a tappable button
 * showing a unit's symbol, its label and a check glyph. The row's data item supplies Symbole,
 * Label and IsSelected, while the command comes from the layer's own BindingContext. Tapping a row
 * sends that item back to the layer.
 */
using SolbeRia.XForms.PdfViewer.Layers;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Plan.Mesure
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MeasureLayer : CanvasPdfContentLayer
	{
		private DataTemplate CreateUnitTemplate()
		{
			// The factory runs once for each row it creates, so every row gets its own button,
			// trigger and labels.
			return new DataTemplate(() =>
			{
				var button = new ContentButton();
				// With the layer as source, the path resolves against the layer's view model
				// rather than the row item.
				button.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.SelectCurrentUnit", source: this));
				// The "." path passes the row item itself as the parameter, so the command knows
				// which unit was tapped.
				button.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));

				// The background is set only while IsSelected equals true; when it turns false,
				// the setter is undone and the default background returns.
				var selectedTrigger = new DataTrigger(typeof(ContentButton))
				{
					Binding = new Binding("IsSelected"),
					Value = true
				};
				selectedTrigger.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = Color.FromHex("#eaebf6")
				});
				button.Triggers.Add(selectedTrigger);

				// The fixed 24-unit column keeps symbols aligned, the star column gives the name
				// the remaining width, and the auto column fits the check glyph.
				var grid = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection
					{
						new ColumnDefinition { Width = new GridLength(24) },
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto }
					},
					ColumnSpacing = 10,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(12, 5)
				};

				var symbolLabel = new Label
				{
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.Center,
					FontSize = 16,
					FontAttributes = FontAttributes.Bold
				};
				Grid.SetColumn(symbolLabel, 0);
				symbolLabel.SetBinding(Label.TextProperty, new Binding("Symbole"));
				grid.Children.Add(symbolLabel);

				var nameLabel = new Label
				{
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					FontSize = 14
				};
				Grid.SetColumn(nameLabel, 1);
				nameLabel.SetBinding(Label.TextProperty, new Binding("Label"));
				grid.Children.Add(nameLabel);

				var checkLabel = new AwesomeLabel
				{
					VerticalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					TextColor = Color.Black,
					FontSize = 14,
					Text = "\uF00C"
				};
				Grid.SetColumn(checkLabel, 2);
				// The check glyph follows the same IsSelected value as the background trigger.
				checkLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
				grid.Children.Add(checkLabel);

				button.Content = grid;
				return button;
			});
		}
	}
}
