/*
 * Popup page whose XAML view binds to the given space selection view model.
 */
using BatMobile.Licenses;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Spaces
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpacePickerPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {

        public SpacePickerPopup(SpaceSelectionViewModel spaceVM)
        {
            // Set before InitializeComponent so bindings resolve against the view model as the
            // controls are built.
            this.BindingContext = spaceVM;
            InitializeComponent();
        }

        /// <summary>
        /// Returning true handles the back press, so it does not close the popup.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;
    }
}
