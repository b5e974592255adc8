/*
 * Shows a popup for creating or editing a minute, bound to the view model given to its
 * constructor. Completing the title entry runs the view model's validation command, and the back
 * button is ignored.
 */
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.MinutesList.MinuteCreation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinuteCreationEditionPopup : TemplatedPopupPage
    {
        public MinuteCreationEditionPopup(MinuteCreationEditionPopupViewModel vm)
        {
            // Set before InitializeComponent so bindings built from XAML already see the view
            // model.
            BindingContext = vm;
            InitializeComponent();
        }

        // METHODS

        #region CODE BEHIND METHODS

        private async void OnEntryCompleted(object sender, System.EventArgs e)
        {
            if (BindingContext is MinuteCreationEditionPopupViewModel vm)
            {
                // The cast requires ValidateCommand to be a MutexAsyncCommand. The page is passed
                // as the command parameter.
                await ((MutexAsyncCommand)vm.ValidateCommand).ExecuteAsync(this);
            }
        }

        #endregion CODE BEHIND METHODS

        // OVERRIDES

        #region OVERRIDES

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the back button never closes the
            // popup.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Places the caret after any existing title text, or at 0 when Text is null.
            titleEntry.CursorPosition = titleEntry.Text?.Length ?? 0;
            titleEntry.Focus();
        }

        #endregion OVERRIDES
    }
}
