/*
 * Wraps an export options template for display, and shows its name as an empty string when the
 * template has no name.
 */
using SolbeRia.XForms.SDK.Utils;
namespace BatMobile.Export.Options.Template
{
   public class ExportOptionsTemplateViewModel : ObservableObject
   {
      public IExportOptionsTemplate Model { get; set; }

      public string Name { get => Model.Name ?? string.Empty; }

      public ExportOptionsTemplateViewModel(IExportOptionsTemplate model) { Model = model; }
   }
}
