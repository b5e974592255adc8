/*
 * Export options template exposed through its read-only name.
 */
namespace BatMobile.Export.Options.Template
{
    public interface IExportOptionsTemplate
    {
        string Name { get; }
    }
}
