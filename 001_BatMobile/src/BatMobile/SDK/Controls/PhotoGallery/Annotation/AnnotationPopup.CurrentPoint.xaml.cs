/*
 * Keeps a popup's current point with change notification, ignores background taps as a close
 * request, and builds an action-button template in code. The template nests a bound icon label
 * inside a frame inside a button. Each style and color is resolved by searching the passed
 * elements, then any parent values, then the application resources. A trigger greys the icon while
 * the button is disabled.
 */
using System.Collections.Generic;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Extensions;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Point = Xamarin.Forms.Point;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
	public partial class AnnotationPopup : PopupPageBase
	{
		#region fields

		private Point currentPoint;

		#endregion

		#region properties

		public Point CurrentPoint
		{
			get => currentPoint;
			set
			{
				currentPoint = value;
				// With no argument, the raised name is the caller's, CurrentPoint; it fires even
				// when the new point equals the old one.
				OnPropertyChanged();
			}
		}

		#endregion

		#region events
		#endregion

		#region methods
		#region override

		/// <summary>
		/// Returning false means a tap outside the content does not close the popup.
		/// </summary>
		protected override bool OnBackgroundClicked()
		{
			return false;
		}

		public bool ForceClose
		{
			get
			{
				return true;
			}
		}

		#endregion
		#endregion

		private sealed partial class ActionButtonTemplate
		{
			// The elements above the template, searched for resources before the application (none when built in code).
			internal object[] parentValues;

			internal object LoadDataTemplate()
			{
				var contentButton = new ContentButton();
				var buttonFrame = new Frame();
				var textLabel = new AwesomeLabel();
				var trigger = new DataTrigger(typeof(AwesomeLabel));
				var setter = new Setter();

				contentButton.StyleId = "GlobalButton";
				contentButton.SetBinding(ContentButton.CommandProperty, new Binding("Command"));
				// Each lookup passes the element being styled first and then its containers, so
				// the innermost resource dictionary wins.
				contentButton.Style = (Style)FindResource("heightWidthButton", contentButton);
				contentButton.SetValue(View.MarginProperty, new Thickness(5.0));
				contentButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
				contentButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);

				buttonFrame.BackgroundColor = (Color)FindResource("BackgroundSelectionComponentGray", buttonFrame, contentButton);
				buttonFrame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(5.0));

				textLabel.SetValue(Grid.RowProperty, 0);
				textLabel.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
				textLabel.Style = (Style)FindResource("fontsizeLabel", textLabel, buttonFrame, contentButton);
				textLabel.SetBinding(Label.TextProperty, new Binding("Icon"));
				// This light gray applies while enabled; the trigger below replaces it when
				// disabled.
				textLabel.SetValue(Label.TextColorProperty, Color.FromRgb(205, 205, 205));

				trigger.Binding = new Binding("IsEnabled", source: contentButton);
				// The setter applies only while the button's IsEnabled binding matches this value.
				trigger.Value = "False";
				setter.Property = Label.TextColorProperty;
				setter.Value = FindResource("FrontDisabledLightGray", setter, trigger, textLabel, buttonFrame, contentButton);
				trigger.Setters.Add(setter);
				textLabel.Triggers.Add(trigger);

				buttonFrame.Content = textLabel;
				contentButton.Content = buttonFrame;
				return contentButton;
			}

			/// <summary>
			/// The search stops at the first dictionary that holds the key, so an element's
			/// resource hides a parent or application resource with the same key.
			/// </summary>
			private object FindResource(string key, params object[] elements)
			{
				foreach (var element in elements)
				{
					if (TryGetResource(element, key, out var value))
						return value;
				}

				if (parentValues != null)
				{
					foreach (var element in parentValues)
					{
						if (TryGetResource(element, key, out var value))
							return value;
					}
				}

				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;

				// A key missing everywhere makes template creation fail rather than leaving a
				// default style.
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}

			/// <summary>
			/// Only visual elements and applications carry resources here; setters, triggers or
			/// null return false, so passing them in the chain is harmless.
			/// </summary>
			private static bool TryGetResource(object element, string key, out object value)
			{
				value = null;
				if (element is VisualElement visual && visual.Resources != null)
					return visual.Resources.TryGetValue(key, out value);
				if (element is Application application && application.Resources != null)
					return application.Resources.TryGetValue(key, out value);
				return false;
			}
		}
	}
}
