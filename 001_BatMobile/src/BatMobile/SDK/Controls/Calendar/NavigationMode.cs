/*
 * Calendar navigation view: the calendar itself or the list of months.
 */
namespace BatMobile.SDK.Controls.Calendar
{
    public enum NavigationMode
    {
        Calendar,
        Months
    }
}
