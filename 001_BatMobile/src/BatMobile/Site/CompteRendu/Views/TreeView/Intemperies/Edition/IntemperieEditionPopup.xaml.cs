/*
 * Hosts an editor in a web view: the view model gets a delegate that runs JavaScript in that view,
 * and editor loading passes the same view to the base class loader.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Intemperies.Edition
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntemperieEditionPopup : BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition.MinuteNoteEditionPopupBase
    {
        public IntemperieEditionPopup(IntemperieEditionViewModel vm)
        : base(vm)
        {
            InitializeComponent();
            
            // Assigned after InitializeComponent, because the XAML-named webView field is set only
            // there.
            vm.EvaluateJavascript = async script => { return await webView.EvaluateJavaScriptAsync(script); };
        }

        public override async Task LoadEditorAsync() => await LoadEditorAsync(webView);
    }
}
