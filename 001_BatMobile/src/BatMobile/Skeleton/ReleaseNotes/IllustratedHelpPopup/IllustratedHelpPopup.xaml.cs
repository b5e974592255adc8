/*
 * A compiled XAML popup page is shown over a view model that wraps a release-notes view model and
 * exposes that release's title for binding.
 */
using Xamarin.Forms;

using SolbeRia.XForms.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.ReleaseNotes;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.ReleaseNotes.IllustratedHelpPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IllustratedHelpPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        public IllustratedHelpPopup(IllustratedHelpViewModel vm)
        {
            // The binding context is set before InitializeComponent, so bindings created while the
            // XAML loads already resolve against vm.
            BindingContext = vm;
            InitializeComponent();
        }
    }

    public class IllustratedHelpViewModel : ObservableObject
    {
        public IllustratedHelpViewModel(SolbeRia.XForms.SDK.Controls.ReleaseNotes.ReleaseViewModel releaseVM)
        {
            ReleaseViewModel = releaseVM;
        }

        public SolbeRia.XForms.SDK.Controls.ReleaseNotes.ReleaseViewModel ReleaseViewModel { get; private set; }

        /// <summary>
        /// Reads Titre from the wrapped view model on every get rather than copying it in the
        /// constructor.
        /// </summary>
        public string Title => ReleaseViewModel.Titre;
    }

}
