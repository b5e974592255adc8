namespace BatMobile.SDK.Utils.Tracking
{
    /// <summary>
    ///     Extension class for <see cref="AuditElementCreationType"/>.
    /// </summary>
    public static class AuditElementCreationTypeExtension
    {
        /// <summary>
        ///     Get type label for tracking.
        /// </summary>
        /// <param name="type">AuditElementCreationType.</param>
        /// <returns>Label for tracking.</returns>
        public static string GetTypeLabel(this AuditElementCreationType type)
        {
            // Label sent with tracking events. Values not listed fall through to an empty string
            // rather than throwing.
            switch (type)
            {
                case AuditElementCreationType.Toolbar:
                    return "Toolbar";
                case AuditElementCreationType.LongPress:
                    return "Long press";
            }
            return string.Empty;
        }
    }
}
