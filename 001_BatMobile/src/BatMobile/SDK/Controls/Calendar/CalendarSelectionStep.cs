/*
 * Marks the primary or the secondary step of a calendar selection.
 */
namespace BatMobile.SDK.Controls.Calendar
{
    public enum CalendarSelectionStep
    {
        Primary,
        Secondary
    }
}
