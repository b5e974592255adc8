/*
 * Turns an integer reserve state into a color from the application resources, with the alpha
 * replaced by a caller-chosen opacity. The static GetColor can be called directly, and Convert
 * wraps it for Xamarin.Forms bindings, reading the opacity from the binding parameter.
 */
using Xamarin.Forms;

namespace BatMobile.Site.Reserve
{
    public class StateToColorConverter : IValueConverter
    {
        public static Color GetColor(int state, double opacity = 1d)
        {
            string resource = null;
            switch (state)
            {
                case 1:
                    resource = "RaisedColor"; break;
                case 2:
                    resource = "CorrectedColor"; break;
                case 3:
                    resource = "ValidatedColor"; break;
                case 4:
                    resource = "AbortedColor"; break;
                case -1:
                    resource = "PendingColor"; break;
                default:
                    // A state outside 1 to 4 and -1 throws instead of falling back to a default
                    // color.
                    throw new System.Exception("No valid color for state");
            }

            Application.Current.Resources.TryGetValue(resource, out var color);

            // Only RGB is kept from the resource, so state 3 with opacity 0.5 gives
            // ValidatedColor's channels at half alpha.
            return new Color(((Color)color).R, ((Color)color).G, ((Color)color).B, opacity);
        }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is int))
                return Color.Black;

            double opacity=1d;
            // The parameter is used only when it is a boxed double, so any other parameter type
            // leaves the opacity at 1.
            if (parameter is double)
                opacity = (double)parameter;

            var iValue = (int)value;

            return GetColor(iValue, opacity);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
