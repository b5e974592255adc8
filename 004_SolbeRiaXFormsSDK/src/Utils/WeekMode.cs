using System;
using System.Globalization;
using System.Linq;
using PublicHoliday;

namespace SolbeRia.XForms.SDK.Utils
{
    public enum WeekMode
    {
        /// <summary>
        /// Calendar is the first member, so it is the default value.
        /// </summary>
        Calendar, Worked, Business,
        // The names the app's minutes give the same modes, then its delay modes, where every day counts.
        SundayTosunday = Calendar, Working = Worked, SundayTosaturday = Business, OneHour, Immediate, EndOfWeek
    }

    public static class WeekModeExtensions
    {
        /// <summary>
        /// Every day counts in Calendar mode; Worked counts Monday to Friday and Business Monday
        /// to Saturday, public holidays excepted.
        /// </summary>
        public static bool IsWorkDay(DateTime date, WeekMode weekMode, PublicHolidayBase holidayChecker)
        {
            switch (weekMode)
            {
                case WeekMode.Worked:
                    return date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday && !holidayChecker.IsPublicHoliday(date);
                case WeekMode.Business:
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
