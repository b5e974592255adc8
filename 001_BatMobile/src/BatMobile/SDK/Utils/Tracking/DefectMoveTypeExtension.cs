/*
 * Maps each defect move type to the text label recorded for tracking. Values without a case yield
 * an empty string instead of throwing. The labels separate moves inside the drawing from moves
 * across the off-drawing boundary, and they separate drag and drop from checklist actions.
 */
namespace BatMobile.SDK.Utils.Tracking
{
    /// <summary>
    ///     Extension class for <see cref="DefectMoveType"/>.
    /// </summary>
    public static class DefectMoveTypeExtension
    {
        /// <summary>
        ///     Returns defect move type friendly name.
        /// </summary>
        /// <param name="type">Defect move type.</param>
        /// <returns>The friendly name.</returns>
        public static string GetFriendlyName(this DefectMoveType type)
        {
            switch (type)
            {
                // Plain drag and drop stays within the drawing, unlike the two drag-and-drop cases
                // further down that cross the drawing boundary.
                case DefectMoveType.DragDrop:
                    return "Drag and drop";
                case DefectMoveType.GdcDeleteAll:
                    return "Checklist : delete all";

                case DefectMoveType.GdcPositioning:
                    return "Checklist : positionning";

                case DefectMoveType.OffDrawing:
                    return "From drawing to off drawing";

                case DefectMoveType.ToDrawing:
                    return "From off drawing to drawing";

                case DefectMoveType.DragDropOffDrawing:
                    return "Drag and drop from drawing to off drawing";

                case DefectMoveType.DragDropToDrawing:
                    return "Drag and drop from off drawing to drawing";

                // Any enum value without its own case ends here, so callers must treat an empty
                // label as unnamed.
                default:
                    return string.Empty;
            }
        }
    }
}
