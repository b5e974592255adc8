/*
 * Tracked kind of defect move: drag-drop, positioning, deleting all, or moving to or off the
 * drawing.
 */
namespace BatMobile.SDK.Utils.Tracking
{
    public enum DefectMoveType
    {
        DragDrop,
        GdcPositioning,
        GdcDeleteAll,
        OffDrawing,
        DragDropOffDrawing,
        ToDrawing,
        DragDropToDrawing,
    }
}
