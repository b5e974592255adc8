/*
 * Maps the application's no-date-selected marker to a fixed UTC date of 1 January 1900 for
 * display, and maps that date back to the marker on the way back. Other values pass through
 * unchanged in both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Base
{
	public class DateButoirMinValueConverter : IValueConverter
    {
        static readonly DateTime MINVALUE = new DateTime(1900, 01, 01, 0, 0, 0, DateTimeKind.Utc);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dt && dt == BatMobile.Skeleton.ApplicationServices.NO_DATE_SELECTED)
            {
                return MINVALUE;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // DateTime equality compares ticks and ignores Kind, so a local or unspecified
            // midnight on 1 January 1900 also maps back to the marker.
            if (value is DateTime dt && dt == MINVALUE)
            {
                return BatMobile.Skeleton.ApplicationServices.NO_DATE_SELECTED;
            }

            return value;
        }
    }
}
