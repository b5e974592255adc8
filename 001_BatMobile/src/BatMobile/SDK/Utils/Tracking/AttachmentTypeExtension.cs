namespace BatMobile.SDK.Utils.Tracking
{
    /// <summary>
    ///     Extension class for <see cref="AttachmentType"/>.
    /// </summary>
    public static class AttachmentTypeExtension
    {
        /// <summary>
        ///     Returns attachment type friendly name.
        /// </summary>
        /// <param name="type">Attachment type.</param>
        /// <returns>The friendly name.</returns>
        public static string GetFriendlyName(this AttachmentType type)
        {
            // Fixed English labels for tracking. Any value without a case yields an empty string,
            // so new enum members need a case here.
            switch (type)
            {
                case AttachmentType.PictureFromPicker:
                    return "Picture from picker";

                case AttachmentType.PictureFromCamera:
                    return "Picture from camera";

                case AttachmentType.Sketch:
                    return "Sketch";

                case AttachmentType.PlanExtract:
                    return "Plan extract";

                default:
                    return string.Empty;
            }
        }
    }
}
