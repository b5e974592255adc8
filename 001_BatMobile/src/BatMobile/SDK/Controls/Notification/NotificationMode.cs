/*
 * Kind of notification: success, failure, warning or info.
 */
namespace BatMobile.SDK.Controls.Notification
{
    public enum NotificationMode
    {
        Success,
        Failure,
        Warning,
        Info
    }
}
