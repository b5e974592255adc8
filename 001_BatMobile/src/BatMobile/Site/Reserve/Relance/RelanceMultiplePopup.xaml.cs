using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Popups;

namespace BatMobile.Site.Reserve.Relance
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RelanceMultiplePopup : TemplatedPopupPage
    {
        public RelanceMultiplePopup(RelanceMultipleViewModel vm)
        {
            // Set before InitializeComponent so the XAML bindings resolve against the view model
            // as they are built.
            BindingContext = vm;
            
            InitializeComponent();
        }


        /// <summary>
        /// We don't want user to be able to close this popup with backbutton from mobile OSes
        /// </summary>
        /// <returns>true</returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press handled; background taps are also disabled in XAML,
            // so only code closes this popup.
            return true;
        }
    }
}
