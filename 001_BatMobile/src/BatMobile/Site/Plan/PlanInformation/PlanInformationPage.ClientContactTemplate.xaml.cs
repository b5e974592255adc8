/*
 * Builds, in code, the view tree for one contact item of a list template: a card frame holding a
 * header with the item's Presentation text and a grid of call, SMS and mail buttons plus a
 * fallback label. Apart from the card's corner radius, every binding is created without a source,
 * so it resolves against the BindingContext the template host assigns. Colours, converters and
 * sizes come from FindResource, which searches parentValues before the application resources.
 * parentValues should therefore be set before LoadDataTemplate runs if ancestor resources are to
 * take precedence.
 */
using BatMobile.SDK.Controls.Buttons;
using BatMobile.SDK.Controls.FontControls;
using AwesomeLabel = SolbeRia.XForms.SDK.Controls.FontAwesome.AwesomeLabel;
using BatMobile.SDK.Loc;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Plan.PlanInformation
{
	public partial class PlanInformationPage : global::BatMobile.Skeleton.Framework.PageSkeleton, global::BatMobile.SDK.Utils.Tracking.ITrackablePage
	{
		private sealed partial class ClientContactTemplate
		{
			/// <summary>
			/// Ancestors searched by FindResource, in array order; the first one holding a key
			/// wins.
			/// </summary>
			internal object[] parentValues;
			internal PlanInformationPage root;

			internal object LoadDataTemplate()
			{
				var card = new Frame();
				// Gives the card its own name scope, so each instance built from the template is
				// isolated from the others.
				NameScope.SetNameScope(card, new NameScope());
				card.Padding = new Thickness(0);
				card.HasShadow = false;
				// White at partial opacity (alpha below 1), so the page behind shows through the
				// card.
				card.BackgroundColor = new Color(1, 1, 1, 0.6901960968971252);
				card.IsClippedToBounds = true;
				// Binds to the GlobalCornerRadius resource itself rather than to item data, and
				// intToFloatConverter turns it into the float that CornerRadius needs. Neither
				// resource needs a null check here, because a missing key simply gives the binding
				// a null source or converter.
				card.SetBinding(Frame.CornerRadiusProperty, new Binding(".",
					converter: (IValueConverter)FindResource("intToFloatConverter"),
					source: FindResource("GlobalCornerRadius")));

				var stack = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					Spacing = 2
				};

				var header = new Frame
				{
					Padding = new Thickness(3),
					HasShadow = false,
					CornerRadius = 0f
				};
				// The cast unboxes the result of FindResource, so the AppColor50 key must resolve
				// to a Color. A null result would throw here.
				header.BackgroundColor = (Color)FindResource("AppColor50");

				var headerGrid = new Grid { ColumnSpacing = 0 };
				headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var headerIcon = new AwesomeLabel
				{
					Margin = new Thickness(10),
					Text = "\uF1AE",
					AwesomeType = SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes.Solid,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center
				};
				// The font size is resolved against the label itself, so the platform's named
				// Large size applies.
				headerIcon.FontSize = Device.GetNamedSize(NamedSize.Large, headerIcon);
				headerGrid.Children.Add(headerIcon);

				var presentationLabel = new Label
				{
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center
				};
				Grid.SetColumn(presentationLabel, 1);
				presentationLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, presentationLabel);
				presentationLabel.SetBinding(Label.TextProperty, new Binding("Presentation"));
				headerGrid.Children.Add(presentationLabel);

				header.Content = headerGrid;
				stack.Children.Add(header);

				// Three columns hold an icon, text that fills the remaining width, and a trailing
				// icon. Row 0 holds telephone actions and row 1 holds mail.
				var contactGrid = new Grid
				{
					RowSpacing = 0,
					ColumnSpacing = 0
				};
				contactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				contactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				contactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var callButton = CreateIconButton("\uF095", new Thickness(0, 0, 0, 0), "IsTelephoneAvailable", "CallCommand");
				Grid.SetRow(callButton, 0);
				Grid.SetColumn(callButton, 0);
				contactGrid.Children.Add(callButton);

				// The tappable telephone text shares its visibility flag and command with the icon
				// to its left, so both hide or act together.
				var telephoneButton = CreateTextButton("IsTelephoneAvailable", "CallCommand", "Telephone");
				Grid.SetRow(telephoneButton, 0);
				Grid.SetColumn(telephoneButton, 1);
				contactGrid.Children.Add(telephoneButton);

				var smsButton = CreateIconButton("\uF27A", new Thickness(0.5, 0, 0, 0), "IsTelephoneAvailable", "SMSCommand");
				Grid.SetRow(smsButton, 0);
				Grid.SetColumn(smsButton, 2);
				contactGrid.Children.Add(smsButton);

				var mailButton = CreateIconButton("\uF0E0", new Thickness(0.5, 0, 0, 0), "IsMailAvailable", "MailCommand");
				Grid.SetRow(mailButton, 1);
				Grid.SetColumn(mailButton, 0);
				contactGrid.Children.Add(mailButton);

				var emailButton = CreateTextButton("IsMailAvailable", "MailCommand", "Email");
				Grid.SetRow(emailButton, 1);
				Grid.SetColumn(emailButton, 1);
				// Spans columns 1 and 2 because the mail row has no trailing icon, letting the
				// address use the full remaining width.
				Grid.SetColumnSpan(emailButton, 2);
				contactGrid.Children.Add(emailButton);

				var noInfoLabel = new Label
				{
					Margin = new Thickness(5, 0),
					HorizontalTextAlignment = TextAlignment.Start,
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center
				};
				// Occupies the same cell as the call button, so what shows in row 0 depends on the
				// item's NoInfoAvailable and IsTelephoneAvailable flags.
				Grid.SetRow(noInfoLabel, 0);
				Grid.SetColumn(noInfoLabel, 0);
				noInfoLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, noInfoLabel);
				noInfoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoInfoAvailable"));
				var noInfoText = new LocExtension
				{
					Dict = "Wording.Business",
					Assembly = "BatMobile",
					Text = "noContactInfos"
				};
				// Casting to IMarkupExtension<BindingBase> makes ProvideValue yield a binding, so
				// the localized text can update from the dictionary instead of being fixed once.
				noInfoLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)noInfoText).ProvideValue(null));
				contactGrid.Children.Add(noInfoLabel);

				stack.Children.Add(contactGrid);
				card.Content = stack;
				return card;
			}

			/// <summary>
			/// Produces a round-backed icon button whose visibility and command are bound to the
			/// given item property paths. iconOffset nudges the glyph inside its 30-unit
			/// background.
			/// </summary>
			private FAButton CreateIconButton(string icon, Thickness iconOffset, string visibilityPath, string commandPath)
			{
				var button = new FAButton
				{
					Padding = new Thickness(5, 2.5),
					TextAwesome = icon,
					TextAwesomeColor = Color.White,
					TextAwesomeSize = 15,
					TextAwesomeLabelType = FontAwesomeTypes.Solid,
					TextAwesomeOffSet = iconOffset,
					TextAwesomeBackgroundSize = 30
				};
				button.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));
				button.SetBinding(ContentButton.CommandProperty, new Binding(commandPath));
				button.TextAwesomeBackgroundColor = (Color)FindResource("AppColor");
				return button;
			}

			/// <summary>
			/// Wraps a single-line, tail-truncated label bound to textPath in a button, so long
			/// phone numbers or addresses are cut off rather than wrapping.
			/// </summary>
			private ContentButton CreateTextButton(string visibilityPath, string commandPath, string textPath)
			{
				var button = new ContentButton { ClickedTextColor = Color.White };
				button.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));
				button.SetBinding(ContentButton.CommandProperty, new Binding(commandPath));

				var label = new Label
				{
					HorizontalTextAlignment = TextAlignment.Start,
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center,
					LineBreakMode = LineBreakMode.TailTruncation
				};
				label.FontSize = Device.GetNamedSize(NamedSize.Medium, label);
				label.SetBinding(Label.TextProperty, new Binding(textPath));
				button.Content = label;
				return button;
			}

			/// <summary>
			/// Within each parent, an element's Resources are checked before an Application's.
			/// Application.Current is the last fallback, and null is returned when no dictionary
			/// holds the key.
			/// </summary>
			private object FindResource(string key)
			{
				object value;
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
							return value;
						if (parent is Application application && application.Resources != null && application.Resources.TryGetValue(key, out value))
							return value;
					}
				}
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
					return value;
				return null;
			}
		}
	}
}
