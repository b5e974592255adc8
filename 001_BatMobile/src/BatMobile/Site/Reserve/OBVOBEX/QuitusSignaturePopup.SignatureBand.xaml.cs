/*
 * Builds in code the signature band of a popup: a caption row, a drawing zone for the signature, a
 * time stamp strip and a reset button, all inside a bordered box. Colours and styles are looked up
 * by key, first in the page resources and then in the application resources. Text and visibility
 * are bound to the view's binding context, while the reset command is bound to the popup itself.
 * Each read of SignatureBand builds a new view tree.
 */
using BatMobile.SDK.Controls.Drawing;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.OBVOBEX
{
	public partial class QuitusSignaturePopup : TemplatedPopupPage
	{
		/// <summary>
		/// Page resources win over application resources, and a key found in neither fails at the
		/// application dictionary lookup.
		/// </summary>
		private object GetResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}

		private Color GetCustomColor(string key, double luminosity)
		{
			var extension = new CustomColorMarkupExtension
			{
				Color = (Color)GetResource(key),
				Luminosity = luminosity
			};
			// No service provider is passed, and the result is the resource colour adjusted to the
			// given luminosity.
			return ((IMarkupExtension<Color>)extension).ProvideValue(null);
		}
				
		/// <summary>
		/// The signature band of the signature step: a new drawing zone, time stamp and reset button.
		/// </summary>
		public View SignatureBand => LoadDataTemplate();

		private View LoadDataTemplate()
		{
			var quitusLabel = new Label
			{
				Margin = new Thickness(4,4,0,0),
				TextColor = Color.Gray,
				FontAttributes = FontAttributes.Italic,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = 12
			};
			// The caption row's trigger also controls visibility, so this label shows only when
			// both that row is visible and QuitusTextVisible is true.
			quitusLabel.SetBinding(VisualElement.IsVisibleProperty, "QuitusTextVisible");
			quitusLabel.SetBinding(Label.TextProperty, "QuitusText");

			var drawingZone = new DrawingZone
			{
				StyleId = "drawingZone",
				Margin = new Thickness(0,0,0,40),
				HeightRequest = 200,
				DrawingPaint = QuitusSignatureHelper.Paint
			};
			// The -1 height lets the zone size itself to its HeightRequest of 200, and the 40
			// bottom margin keeps the drawing clear of the 40-high time stamp strip.
			AbsoluteLayout.SetLayoutBounds(drawingZone, new Rectangle(0,0,1,-1));
			AbsoluteLayout.SetLayoutFlags(drawingZone, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

			var horodatageLabel = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				Style = (Style)GetResource("horodatageStyle")
			};
			horodatageLabel.SetBinding(Label.TextProperty, "HorodatageString");

			var horodatageView = new ContentView
			{
				IsClippedToBounds = true,
				BackgroundColor = GetCustomColor("AppColor", 0.39),
				Content = horodatageLabel
			};
			// A proportional Y of 1 pins the full-width strip to the bottom edge.
			AbsoluteLayout.SetLayoutBounds(horodatageView, new Rectangle(0,1,1,40));
			AbsoluteLayout.SetLayoutFlags(horodatageView, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

			var resetButton = new ContentButton
			{
				CommandParameter = drawingZone,
				Margin = 10,
				ClickedOpacity = 0.5,
				Content = new PancakeView
				{
					CornerRadius = 3,
					Padding = 10,
					BackgroundColor = GetCustomColor("AppColor", 0.3),
					Content = new AwesomeLabel
					{
						Text = "\uf0e2",
						TextColor = (Color)GetResource("AppColorLum030"),
						FontSize = 18
					}
				}
			};
			// The command comes from the popup rather than the binding context, and the drawing
			// zone is its parameter so the command knows which zone to clear.
			resetButton.SetBinding(ContentButton.CommandProperty, new Binding("ResetSignatureCommand", source: this));
			// Children are added in order, so the button, placed at the bottom left with its
			// natural size, draws over the time stamp strip.
			AbsoluteLayout.SetLayoutBounds(resetButton, new Rectangle(0,1,-1,-1));
			AbsoluteLayout.SetLayoutFlags(resetButton, AbsoluteLayoutFlags.PositionProportional);

			var outerStack = new StackLayout
			{
				Spacing = 10,
				Children =
				{
					new StackLayout
					{
						// The row starts hidden, and the trigger shows it only while Mode equals
						// QuitusSignatureMode.Client.
						Spacing = 5,
						Orientation = StackOrientation.Horizontal,
						IsVisible = false,
						Triggers =
						{
							new DataTrigger(typeof(StackLayout))
							{
								Binding = new Binding("Mode"),
								Value = QuitusSignatureMode.Client,
								Setters =
								{
									new Setter
									{
										Property = StackLayout.IsVisibleProperty,
										Value = true
									}
								}
							}
						},
						Children = 
						{
							new BoxView
							{
								Style = (Style)GetResource("wizzardStepMarker"),
							},
							quitusLabel
						}
					},
					new PancakeView
					{
						Border = ((IMarkupExtension<Border>)new BorderMarkupExtension
						{
							Color = (Color)GetResource("AppColor"),
							Thickness = 2
						}).ProvideValue(null),
						Margin = 1,
						CornerRadius = 3,
						Content = new AbsoluteLayout
						{
							Children =
							{
								drawingZone,
								horodatageView,
								resetButton
							}
						}
					}
				}
			};
			return outerStack;
		}
	}
}
