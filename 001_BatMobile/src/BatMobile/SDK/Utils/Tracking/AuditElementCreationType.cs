/*
 * Tracked way an audit element was created: by long press or from the toolbar.
 */
namespace BatMobile.SDK.Utils.Tracking
{
    public enum AuditElementCreationType
    {
        LongPress,
        Toolbar,
    }
}
