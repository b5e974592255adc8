/*
 * Holds a loading flag and builds the export context for a given report.
 */
using BatMobile.Export.Options;

namespace BatMobile.Export
{
    public interface IExportContext
    {
        bool IsLoading { get; set; }

        ExportContextBase GetExportContext(Report report);
    }
}
