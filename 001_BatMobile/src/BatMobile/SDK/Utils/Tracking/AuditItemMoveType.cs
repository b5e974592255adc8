/*
 * Tracked kind of audit item move: on the drawing, off it, or onto it.
 */
namespace BatMobile.SDK.Utils.Tracking
{
    public enum AuditItemMoveType
    {
        Move,
        ToOffDrawing,
        ToDrawingLongPress,
        ToDrawingDragDrop
    }
}
