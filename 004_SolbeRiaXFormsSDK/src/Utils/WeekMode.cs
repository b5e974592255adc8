using System;
using PublicHoliday;

namespace SolbeRia.XForms.SDK.Utils
{
    public enum WeekMode
    {
        /// <summary>
        /// Calendar is the first member, so it is the default value.
        /// </summary>
        Calendar, Worked, Business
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
    }
}
