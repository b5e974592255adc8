namespace BatMobile.SDK.Utils.Tracking
{
    /// <summary>
    ///     Extension class for <see cref="DefectCreationType"/>.
    /// </summary>
    public static class DefectCreationTypeExtension
    {
        /// <summary>
        ///     Get type label for tracking.
        /// </summary>
        /// <param name="type">DefectCreationType.</param>
        /// <returns>Label for tracking.</returns>
        public static string GetTypeLabel(this DefectCreationType type)
        {
            // Tracking label for how a defect was created. Any value not listed here, including
            // future ones, returns an empty string.
            switch (type)
            {
                case DefectCreationType.ChecklistPlusButton:
                    return "Checklist plus button";
                case DefectCreationType.PlanPlusButton:
                    return "Plan plus button";
                case DefectCreationType.LongPress:
                    return "Long press";
                case DefectCreationType.AddNext:
                    return "Add next";
                default:
                    return string.Empty;
            }
        }
    }
}
