/*
 * Builds the range filter panel in code: a lower and an upper numeric entry, each with a label and
 * a reset button. Entries bind two-way to FromValue and ToValue, and buttons to the matching reset
 * commands, all on the drawer's BindingContext. Only the upper entry is wired to
 * RangeMaxEntry_Completed. The resources AppColor and AppColorLum030 must hold Color values, or
 * the casts fail while the panel is built.
 */
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.Filters
{
	public partial class FilterDrawer : Drawer
	{
		/// <summary>
		/// Each call creates new views and attaches new handlers, so the returned view should be
		/// built once per use.
		/// </summary>
		private View LoadDataTemplate()
		{
			var fromLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center
			};
			fromLabel.SetBinding(Label.TextProperty, Localized("from2"));

			var fromEntry = new ExtendedEntry
			{
				TextColor = Color.Black,
				Keyboard = Keyboard.Numeric,
				WidthRequest = 150,
				BorderWidth = 1,
				FocusedColor = (Color)Application.Current.Resources["AppColor"],
				ClearButtonVisibility = ClearButtonVisibility.Never,
				SelectAllOnFocus = true
			};
			// Using the drawer itself as source with a BindingContext path lets the binding follow
			// any later context change; TwoWay writes typed text back to FromValue.
			fromEntry.SetBinding(Entry.TextProperty, new Binding("BindingContext.FromValue", BindingMode.TwoWay, source: this));

			var fromResetButton = new ContentButton
			{
				ClickedTextColor = (Color)Application.Current.Resources["AppColorLum030"],
				Content = new AwesomeLabel
				{
					Text = "\uF0E2",
					TextColor = Color.White,
					FontSize = 24,
					VerticalOptions = LayoutOptions.Center
				}
			};
			// No mode is given, so the default applies and the command flows from the context to
			// the button.
			fromResetButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.ResetFromValueCommand", source: this));

			var toLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center
			};
			toLabel.SetBinding(Label.TextProperty, Localized("to2"));

			var toEntry = new ExtendedEntry
			{
				TextColor = Color.Black,
				Keyboard = Keyboard.Numeric,
				WidthRequest = 150,
				BorderWidth = 1,
				FocusedColor = (Color)Application.Current.Resources["AppColor"],
				ClearButtonVisibility = ClearButtonVisibility.Never,
				SelectAllOnFocus = true
			};
			// The handler runs both when the user confirms from the keyboard and when the field
			// loses focus, so one edit can trigger it twice.
			toEntry.Completed += RangeMaxEntry_Completed;
			toEntry.Unfocused += RangeMaxEntry_Completed;
			toEntry.SetBinding(Entry.TextProperty, new Binding("BindingContext.ToValue", BindingMode.TwoWay, source: this));

			var toResetButton = new ContentButton
			{
				ClickedTextColor = (Color)Application.Current.Resources["AppColorLum030"],
				Content = new AwesomeLabel
				{
					Text = "\uF0E2",
					TextColor = Color.White,
					FontSize = 24,
					VerticalOptions = LayoutOptions.Center
				}
			};
			toResetButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.ResetToValueCommand", source: this));

			// Each bound sits in a centered vertical group: its label above a horizontal row
			// holding the entry and its reset button.
			var root = new StackLayout
			{
				Spacing = 16,
				Padding = new Thickness(32),
				Children =
				{
					new StackLayout
					{
						HorizontalOptions = LayoutOptions.Center,
						Spacing = 8,
						Children =
						{
							fromLabel,
							new StackLayout
							{
								Orientation = StackOrientation.Horizontal,
								Spacing = 16,
								Children =
								{
									fromEntry,
									fromResetButton
								}
							}
						}
					},
					new StackLayout
					{
						HorizontalOptions = LayoutOptions.Center,
						Spacing = 8,
						Children =
						{
							toLabel,
							new StackLayout
							{
								Orientation = StackOrientation.Horizontal,
								Spacing = 16,
								Children =
								{
									toEntry,
									toResetButton
								}
							}
						}
					}
				}
			};
			return root;
		}

	}
}
