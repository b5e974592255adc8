using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition.MinuteNoteDelaySettingsPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinuteNoteDelaySettingsPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        /// <summary>
        /// Layout is all in XAML; each choice binds to its own item and sends it as the
        /// SelectedModeCommand parameter.
        /// </summary>
        public MinuteNoteDelaySettingsPopup()
        {
            this.InitializeComponent();
        }
    }
}
