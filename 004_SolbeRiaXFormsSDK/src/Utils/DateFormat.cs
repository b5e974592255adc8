using System.Globalization;
using SolbeRia.XForms.SDK.Wordings;

namespace SolbeRia.XForms.SDK.Utils
{
    public enum DateFormat
    {
        /// <summary>
        /// Day is the first member, so it is the default value.
        /// </summary>
        Day, Week,
        // How the app's views write a date.
        Full, Date, DateTime, DaysAndMonth, DaysAndMonthAndYear, WeekdayAndMonth
    }

    public static class DateFormatExtensions
    {
        /// <summary>
        /// The letter that follows a number of days or weeks ("3j", "2s").
        /// </summary>
        public static string GetDateFormatInitialLetter(this DateFormat dateFormat, bool isSingular)
        {
            return dateFormat == DateFormat.Week ? General.weekLetter : General.dayLetter;
        }

        /// <summary>
        /// The date written in the current culture; Week gives the week's number ("S12 2024").
        /// </summary>
        public static string GetDateToString(this DateFormat dateFormat, System.DateTime date)
        {
            var culture = CultureInfo.CurrentCulture;
            switch (dateFormat)
            {
                case DateFormat.Week:
                    return General.weekLetter.ToUpper() + culture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, System.DayOfWeek.Monday) + date.ToString(" yyyy", culture);
                case DateFormat.Full:
                    return date.ToString("dddd d MMMM yyyy", culture);
                case DateFormat.DateTime:
                    return date.ToString("g", culture);
                case DateFormat.DaysAndMonth:
                    return date.ToString("d MMMM", culture);
                case DateFormat.DaysAndMonthAndYear:
                    return date.ToString("d MMMM yyyy", culture);
                case DateFormat.WeekdayAndMonth:
                    return date.ToString("dddd d MMMM", culture);
                default:
                    return date.ToString("d", culture);
            }
        }
    }
}
