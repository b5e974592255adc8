using System;
using System.Globalization;
using SolbeRia.XForms.SDK.Wordings;

namespace SolbeRia.XForms.SDK.Utils
{
    public enum DateFormat
    {
        /// <summary>
        /// Day is the first member, so it is the default value.
        /// </summary>
        Day, Week, WeekdayAndMonth, DaysAndMonth, DaysAndMonthAndYear, Date, DateTime, Full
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
        /// The date written in the format, in the current culture: Week gives the week of the
        /// year after the week letter ("S12"), as the Gantt diagram heads its weeks.
        /// </summary>
        public static string GetDateToString(this DateFormat dateFormat, System.DateTime date)
        {
            var culture = CultureInfo.CurrentCulture;
            switch (dateFormat)
            {
                case DateFormat.Week:
                    return General.weekLetter.ToUpper() + culture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFullWeek, DateTools.GetFirstDayOfWeek());
                case DateFormat.WeekdayAndMonth:
                    return date.ToString("ddd d MMM", culture);
                case DateFormat.DaysAndMonth:
                    return date.ToString("dd/MM", culture);
                case DateFormat.DateTime:
                    return date.ToString("g", culture);
                case DateFormat.Full:
                    return date.ToString("D", culture);
                default:
                    return date.ToString("d", culture);
            }
        }
    }
}
