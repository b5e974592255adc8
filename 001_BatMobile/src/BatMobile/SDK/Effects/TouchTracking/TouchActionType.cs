/*
 * Touch phases, from enter and press through move to release, exit or cancel.
 */
namespace BatMobile.SDK.Effects.TouchTracking
{
    public enum TouchActionType
    {
        Entered,
        Pressed,
        LongPressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }
}
