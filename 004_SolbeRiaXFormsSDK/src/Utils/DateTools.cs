using System;
using System.Globalization;
using PublicHoliday;

namespace SolbeRia.XForms.SDK.Utils
{
    public static class DateTools
    {
        /// <summary>
        /// Gives you "today" in local time, but at midnight UTC this meaning is the same day in the RestApi format. 
        /// It also gives a DateTimeKind.Utc so that it is compatible with UI pickers that must give a DateTimeKind.Local date
        /// </summary>
        /// <returns>Today at midnight UTC</returns>
        public static DateTime LocalTodayAtMidnightUtc()
        {
            // Example: at 00:30 on the 5th in UTC+2 the UTC date is still the 4th, but this
            // returns the 5th 00:00 marked Utc.
            var today = DateTime.Today; // gets midnight local time 
            return DateTime.SpecifyKind(today, DateTimeKind.Utc); // same clock reading, now marked as Utc
        }

        /// <summary>
        /// First day of the week: the current culture's, or Monday without it.
        /// </summary>
        public static DayOfWeek GetFirstDayOfWeek(bool withCulture = true)
        {
            return withCulture ? CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek : DayOfWeek.Monday;
        }

        /// <summary>
        /// The date on which the week holding date starts, weeks starting on startDay.
        /// </summary>
        public static DateTime GetFirstDayOfWeek(DateTime date, DayOfWeek startDay)
        {
            return date.Date.AddDays(-(((int)date.DayOfWeek - (int)startDay + 7) % 7));
        }

        public static DateTime GetLastDayOfWeek(DateTime date, DayOfWeek startDay) => GetFirstDayOfWeek(date, startDay).AddDays(6);

        public static DateTime GetFirstDayOfMonth(DateTime date) => new DateTime(date.Year, date.Month, 1);

        /// <summary>
        /// Tells the public holidays (France's).
        /// </summary>
        public static PublicHolidayBase GetHolidayChecker()
        {
            return new FrancePublicHoliday();
        }
    }

}
