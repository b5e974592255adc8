/*
 * Holds an observable list of template view models and the name for a new template. It also
 * provides MutexAsyncCommand commands to save a template, open the templates and run saving, plus
 * an async way to select one template.
 */
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;

namespace BatMobile.Export.Options.Template
{
    public interface IExportOptionsTemplatesContext
    {
        ObservableCollectionExtended<ExportOptionsTemplateViewModel> Templates { get; set; }

        string NewTemplateName { get; set; }

        MutexAsyncCommand SaveTemplateCommand { get; set; }

        MutexAsyncCommand OpenTemplatesCommand { get; set; }

        MutexAsyncCommand SavingProcessCommand { get; set; }

        Task SelectTemplateAsync(ExportOptionsTemplateViewModel template);
    }
}
