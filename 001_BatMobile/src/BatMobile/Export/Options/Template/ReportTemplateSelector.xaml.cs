/*
 * Popup for picking a report template: XAML binds to TemplateSelectedCommand, which disables the
 * selector, closes this popup, then hands the chosen template to the context passed to the
 * constructor.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace BatMobile.Export.Options.Template
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportTemplateSelector
    {
        public MutexAsyncCommand<ExportOptionsTemplateViewModel> TemplateSelectedCommand { get; set; }

        public ReportTemplateSelector(IExportOptionsTemplatesContext vm)
        {
            BindingContext = vm;

            // Assigned before InitializeComponent; the auto-property raises no change
            // notification, so bindings created there must find it already set.
            TemplateSelectedCommand = new MutexAsyncCommand<ExportOptionsTemplateViewModel>(SelectTemplateAsync);

            InitializeComponent();
        }

        private async Task SelectTemplateAsync(ExportOptionsTemplateViewModel arg)
        {
            // Disabled first so more taps are ignored while the popup closes.
            selector.IsEnabled = false;

            await DisplayPopupService.Instance.ClosePopupAsync(this);

            // Skipped if BindingContext was replaced by an object not implementing the interface.
            if (BindingContext is IExportOptionsTemplatesContext ieovm)
                await ieovm.SelectTemplateAsync(arg);

        }

    }
}
