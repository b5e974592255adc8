namespace BatMobile.SDK.Utils.Tracking
{
    /// <summary>
    ///     Extension class for <see cref="AuditItemMoveType"/>.
    /// </summary>
    public static class AuditItemMoveTypeExtension
    {
        /// <summary>
        ///     Returns audit item move type friendly name.
        /// </summary>
        /// <param name="type">Audit item move type.</param>
        /// <returns>The friendly name.</returns>
        public static string GetFriendlyName(this AuditItemMoveType type)
        {
            // Labels describe the direction of the move and the gesture used. An unlisted move
            // type returns an empty string, so it would be tracked without a name.
            switch (type)
            {
                case AuditItemMoveType.Move:
                    return "Moved within drawing";
                case AuditItemMoveType.ToOffDrawing:
                    return "From drawing to off drawing (button)";
                case AuditItemMoveType.ToDrawingLongPress:
                    return "From off drawing to drawing (long press)";
                case AuditItemMoveType.ToDrawingDragDrop:
                    return "From off drawing to drawing (drag and drop)";
                default:
                    return string.Empty;
            }
        }
    }
}
