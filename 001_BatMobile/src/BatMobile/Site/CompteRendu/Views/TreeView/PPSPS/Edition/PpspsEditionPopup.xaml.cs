/*
 * Shows an edit popup whose editor runs in a web view, gives the view model a delegate to run
 * JavaScript there, and passes that web view to the base loader.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS.Edition
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PpspsEditionPopup : Elements.Edition.MinuteElementEditionPopupBase
    {
        public PpspsEditionPopup(PpspsEditionViewModel vm)
        {
            BindingContext = vm;

            InitializeComponent();

            // Must follow InitializeComponent, which creates webView.
            vm.EvaluateJavascript = async script => await webView.EvaluateJavaScriptAsync(script);
        }

        public override async Task LoadEditorAsync()
        {
            await LoadEditorAsync(webView);
        }
    }
}
