/*
 * Builds, in code, the header template for sub-piece groups of the check list: a short coloured
 * row showing the sub-piece name and its completion. The template's factory lays out the row,
 * binds both labels to the SousPieceViewModel used as binding context, and takes its background
 * colour from FindResource.
 */
using BatMobile.Site.GrillesCotation.Pieces;
using SolbeRia.XForms.SDK;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Site.GrillesCotation.PointsControle;

namespace BatMobile.Site.GrillesCotation.View
{
	public partial class CheckListPage : ContentView
	{
		public CheckListPage ()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Looks in the view's own resources first, then in the application-wide dictionary;
		/// callers cast the result, so the key must resolve to a value of the expected type.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}

		private DataTemplate CreateSousPieceHeaderTemplate()
		{
			// The factory runs each time a header is created, so each header gets its own grid and
			// labels.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					BackgroundColor = (Color)FindResource("AppColor30Lum10"),
					HeightRequest = 25d,
					ColumnSpacing = 0d,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ColumnDefinitions = new ColumnDefinitionCollection
					{
						new ColumnDefinition { Width = GridLength.Auto }
					}
				};

				var nomLabel = new Label
				{
					Margin = new Thickness(10d, 0d, 0d, 0d),
					BackgroundColor = Color.Transparent,
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					TextColor = Color.Black,
					LineBreakMode = LineBreakMode.MiddleTruncation,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Center
				};
				// One-time binding: the name is read when the context is set and is not refreshed
				// afterwards.
				nomLabel.SetBinding(Label.TextProperty, new Binding(nameof(SousPieceViewModel.Nom), BindingMode.OneTime));
				Grid.SetColumn(nomLabel, 0);
				grid.Children.Add(nomLabel);

				var completionLabel = new Label
				{
					BackgroundColor = Color.Transparent,
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					TextColor = Color.Black,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Center,
					LineBreakMode = LineBreakMode.NoWrap
				};
				// The default binding mode keeps completion updated, and the format adds a
				// separator, so a value of 3/5 shows as " - 3/5" after the name.
				completionLabel.SetBinding(Label.TextProperty, new Binding(nameof(SousPieceViewModel.Completion), stringFormat: " - {0}"));
				Grid.SetColumn(completionLabel, 1);
				grid.Children.Add(completionLabel);

				return grid;
			});
		}
	}
}
