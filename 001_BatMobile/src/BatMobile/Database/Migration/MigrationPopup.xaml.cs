/*
 * Shows a popup bound to a migration view model and keeps it open when the back button is pressed.
 */
using BatMobile.SDK.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Database.Migration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MigrationPopup : PopupPageBase
    {
        public MigrationPopup(MigrationViewModel vm)
        {
            // Set before InitializeComponent, so the bindings it creates already have the view
            // model as their source.
            BindingContext = vm;
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed() => true;
    }
}
