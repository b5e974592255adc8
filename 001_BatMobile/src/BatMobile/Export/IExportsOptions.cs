/*
 * Export settings: a name, the file formats, string tags keyed by ExportTag, and the culture, date
 * and time-zone options.
 */
using BatMobile.Export.Options;
using System.Collections.Generic;

namespace BatMobile.Export
{
    public interface IExportsOptions
    {
        string Name { get; set; }
        List<ReportFileFormat> Formats { get; set; }
        Dictionary<ExportTag, string> Tags { get; set; }
        IExportOptions ExportOptions { get; set; }
    }
}
