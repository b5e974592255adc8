/*
 * Builds the header template for an expander inside this popup and closes the popup when the user
 * confirms. The template is a rounded frame with one horizontal row: a content presenter for the
 * header content, then an icon label whose glyph a data trigger swaps while the templated
 * control's bound IsExpanded matches "True".
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Elements
{
	public partial class AuditElementsExportOptionsPopup
	{
		private async Task OkayAsync()
		{
			await DisplayPopupService.Instance.ClosePopupAsync(this);
		}

		private ControlTemplate CreateExpanderHeaderTemplate()
		{
			// The factory runs each time the template is applied, so every expander gets its own
			// controls.
			return new ControlTemplate(() =>
			{
				var header = new Frame
				{
					Padding = new Thickness(20d, 10d),
					CornerRadius = 5f,
					BackgroundColor = GetColorResource("BackgroundColor")
				};

				var layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				layout.Children.Add(new ContentPresenter
				{
					HorizontalOptions = LayoutOptions.FillAndExpand
				});

				var arrow = new AwesomeLabel
				{
					Text = "\uF077",
					TextColor = GetColorResource("AppColorLum030"),
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(AwesomeLabel)),
					AwesomeType = FontAwesomeTypes.Solid,
					HorizontalOptions = LayoutOptions.End
				};

				// TemplateBinding resolves against the templated control, so the trigger follows
				// that control's binding context.
				var expandedTrigger = new DataTrigger(typeof(AwesomeLabel))
				{
					Binding = new TemplateBinding("BindingContext.IsExpanded"),
					Value = "True"
				};
				// When the condition stops holding, the trigger restores the label's original
				// Text.
				expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF078" });
				arrow.Triggers.Add(expandedTrigger);

				layout.Children.Add(arrow);
				header.Content = layout;
				return header;
			});
		}

		private Color GetColorResource(string key)
		{
			// The popup's own resources win. A value that is not a Color makes the cast throw.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (Color)value;
			return (Color)Application.Current.Resources[key];
		}
	}
}
