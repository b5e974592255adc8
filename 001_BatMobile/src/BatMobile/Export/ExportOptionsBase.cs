using System;

namespace BatMobile.Export
{
    /// <summary>
    /// Client locale data sent with every export so the server can format dates and text.
    /// </summary>
    public abstract class ExportOptionsBase : IExportOptions
    {
        /// <summary>
        /// Gets or sets the Culture info of the client
        /// </summary>
        public string Culture { get; set; }
        /// <summary>
        /// Gets or sets the date of the client
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// Gets or sets the Timezone offset of the client
        /// </summary>
        public string TimeZone { get; set; }
    }
}
