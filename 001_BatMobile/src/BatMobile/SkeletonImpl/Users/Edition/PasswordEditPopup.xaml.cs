/*
 * Builds a password-editing popup whose two entries, their condition panels and two buttons are
 * bound by name to PasswordEditionViewModel members. The bindings resolve against whatever binding
 * context the popup is given.
 */
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SkeletonImpl.Users.Edition
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordEditPopup : TemplatedPopupPage
    {
        public PasswordEditPopup() : base()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the named controls that Initialize
            // binds; called earlier, those fields would still be null.
            Initialize();

            CloseWhenBackgroundIsClicked = false;
        }

        private void Initialize()
        {
            // Paths come from nameof, so renaming a view model property keeps these bindings in
            // step at compile time.
            mainPassword.SetBinding(BatMobile.SDK.Controls.ExtendedEntry.TextProperty,
                nameof(PasswordEditionViewModel.MainPassword), Xamarin.Forms.BindingMode.TwoWay);

            mainPasswordConditions.SetBinding(Xamarin.Forms.Grid.IsVisibleProperty,
                nameof(PasswordEditionViewModel.MainPasswordErrorMessageVisible), Xamarin.Forms.BindingMode.TwoWay);

            ConfirmPasswordEntry.SetBinding(BatMobile.SDK.Controls.ExtendedEntry.TextProperty,
                nameof(PasswordEditionViewModel.ConfirmationPassword), Xamarin.Forms.BindingMode.TwoWay);

            confirmationConditions.SetBinding(Xamarin.Forms.Grid.IsVisibleProperty,
                nameof(PasswordEditionViewModel.ConfirmationErrorMessageVisible), Xamarin.Forms.BindingMode.TwoWay);

            showHidePasswordButton.SetBinding(SolbeRia.XForms.SDK.Controls.Buttons.ContentButton.CommandProperty,
               nameof(PasswordEditionViewModel.CancelCommand), Xamarin.Forms.BindingMode.TwoWay);

            showHideConfirmPasswordButton.SetBinding(SolbeRia.XForms.SDK.Controls.Buttons.ContentButton.CommandProperty,
                nameof(PasswordEditionViewModel.ValidateCommand), Xamarin.Forms.BindingMode.TwoWay);
        }
    }
}
