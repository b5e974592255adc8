/*
 * Maps a ReserveState to a Color found in the application resources under a key chosen for each
 * state. The colour is rebuilt from its red, green and blue parts only, which makes it fully
 * opaque. Any value that is not a ReserveState, null included, gives black. An unlisted state
 * throws, and ConvertBack is not supported.
 */
using BatMobile.Site.Reserve.Base;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Item
{
	public class ReserveStateToColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Color? resultColor = null;
			if (value is ReserveState)
			{
				var state = (ReserveState)value;
				string resourceKey;
				switch (state)
				{
					case ReserveState.Raised:
						resourceKey = "RaisedColor";
						break;
					case ReserveState.Corrected:
						resourceKey = "CorrectedColor";
						break;
					case ReserveState.Validated:
						resourceKey = "ValidatedColor";
						break;
					case ReserveState.Aborted:
						resourceKey = "AbortedColor";
						break;
					case ReserveState.Pending:
						resourceKey = "PendingColor";
						break;
					default:
						throw new Exception("No valid color for state");
				}
				Application.Current.Resources.TryGetValue(resourceKey, out var rawColor);
				// If the key is missing, rawColor is null and unboxing it to Color throws.
				var rawColorCast = (Color)rawColor;
				resultColor = new Color(rawColorCast.R, rawColorCast.G, rawColorCast.B);
			}

			return resultColor ?? Color.Black;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
