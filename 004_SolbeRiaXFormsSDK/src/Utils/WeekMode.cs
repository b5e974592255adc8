using System;
using System.Globalization;
using System.Linq;
using PublicHoliday;

namespace SolbeRia.XForms.SDK.Utils
{
    public enum WeekMode
    {
        /// <summary>
        /// Working is the first member, so it is the default value.
        /// </summary>
        Working, SundayTosaturday, SundayTosunday,
        // The minutes' delay modes, where every day counts; then GanttDiagram's name for Working.
        OneHour, Immediate, EndOfWeek, Worked = Working
    }

    public static class WeekModeExtensions
    {
        /// <summary>
        /// Every day counts in SundayTosunday mode; Working counts Monday to Friday and SundayTosaturday
        /// Monday to Saturday, public holidays excepted.
        /// </summary>
        public static bool IsWorkDay(DateTime date, WeekMode weekMode, PublicHolidayBase holidayChecker)
        {
            switch (weekMode)
            {
                case WeekMode.Working:
                    return date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday && !holidayChecker.IsPublicHoliday(date);
                case WeekMode.SundayTosaturday:
                    return date.DayOfWeek != DayOfWeek.Sunday && !holidayChecker.IsPublicHoliday(date);
                default:
                    return true;
            }
        }

        /// <summary>
        /// The days counted from <paramref name="referenceDate"/> to <paramref name="currentDate"/>, negative when
        /// <paramref name="currentDate"/> comes first.
        /// </summary>
        public static int ComputeDelay(this WeekMode weekMode, DateTime referenceDate, DateTime currentDate)
        {
            var holidayChecker = DateTools.GetHolidayChecker();
            var (from, to, sign) = referenceDate <= currentDate ? (referenceDate.Date, currentDate.Date, 1) : (currentDate.Date, referenceDate.Date, -1);
            var days = 0;
            for (var date = from.AddDays(1); date <= to; date = date.AddDays(1))
                if (IsWorkDay(date, weekMode, holidayChecker))
                    days++;
            return sign * days;
        }

        public static string ModeToString(this WeekMode weekMode) => weekMode.ToString();

        /// <summary>
        /// The names of the week days that count in this mode.
        /// </summary>
        public static string GetModeInfo(this WeekMode weekMode)
        {
            // A week without public holidays, from Monday 8 January 2001.
            return string.Join(", ", Enumerable.Range(0, 7).Select(i => new DateTime(2001, 1, 8).AddDays(i))
                .Where(d => IsWorkDay(d, weekMode, DateTools.GetHolidayChecker()))
                .Select(d => CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(d.DayOfWeek)));
        }
    }
}
