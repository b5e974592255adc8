/*
 * Turns a date into text for a calendar, picking one of two date formats by the calendar's date
 * mode.
 */
using System;

using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.Controls.Calendar
{
    public static class CalendarExtensions
    {
        /// <summary>
        /// Every mode other than DaysAndMonth falls through to the DaysAndMonthAndYear format.
        /// </summary>
        public static string GetStringFromDate(this CalendarDateMode dateMode, DateTime date) => dateMode == CalendarDateMode.DaysAndMonth ? DateFormat.DaysAndMonth.GetDateToString(date) : DateFormat.DaysAndMonthAndYear.GetDateToString(date);
    }
}
