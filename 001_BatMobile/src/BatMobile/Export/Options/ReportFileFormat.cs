/*
 * Output file format of a report: Word, PDF, CSV or Excel.
 */
namespace BatMobile.Export.Options
{
    public enum ReportFileFormat
    {
        Word,
        PDF,
        CSV,
        Excel
    }
}
