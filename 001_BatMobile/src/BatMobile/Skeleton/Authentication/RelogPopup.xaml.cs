/*
 * Popup bound to a RelogViewModel that runs its connection command when password entry completes
 * and cannot be dismissed with the back button.
 */
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RelogPopup : TemplatedPopupPage
    {
        #region Attributes

        private RelogViewModel ViewModel;

        #endregion

        public RelogPopup(RelogViewModel vm)
        {
            //  Set binding context
            BindingContext = vm;
            ViewModel = vm;

            //  View
            InitializeComponent();
        }

        /// <summary>
        /// Completing the password entry runs the connection command with no parameter.
        /// </summary>
        private void EntryPassword_Completed(object sender, System.EventArgs e) => ViewModel.ConnectionCommand.Execute(null);
        
        /// <summary>
        /// Returning true consumes the back press, so the popup stays open.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;
    }
}
