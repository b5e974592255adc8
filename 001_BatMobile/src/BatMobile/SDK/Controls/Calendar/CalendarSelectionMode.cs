/*
 * Calendar selection picks either a single date or a range.
 */
namespace BatMobile.SDK.Controls.Calendar
{
    public enum CalendarSelectionMode
    {
        Unique,
        Range
    }
}
