namespace BatMobile.SDK.Controls.Calendar
{
    /// <summary>
    /// Calendar grouping by day or by week.
    /// </summary>
    public enum CalendarDateMode
    {
        Day,
        Week,
        /// <summary>
        /// Days shown without their year.
        /// </summary>
        DaysAndMonth
    }
}
