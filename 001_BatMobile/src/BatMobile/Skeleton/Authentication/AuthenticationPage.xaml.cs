/*
 * Code behind of the sign-in page: Enter in the login box moves to the password, Enter in the
 * password starts the connection command, the first size sets the orientation and each push masks
 * the password.
 */
using BatMobile.SDK.Controls;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationPage : PageSkeleton
    {
        private AuthenticationPageViewModel AuthPageVM => ViewModel as AuthenticationPageViewModel;

        /// <summary>
        /// Visible only when the first of the four environment-specific values is the one applied;
        /// the RC badge below uses the second.
        /// </summary>
        public bool IsBETABadgeVisible => AppSettingsManager.GetEnvironmentSpecificValue(true, false, false, false);

        public bool IsRCBadgeVisible => AppSettingsManager.GetEnvironmentSpecificValue(false, true, false, false);

        public AuthenticationPage(AuthenticationPageViewModel vm) : base(vm, false, false)
        {
            InitializeComponent();
        }

        /// <summary>
        /// On appuie sur Enter et on déclenche l'action password
        /// </summary>
        private void EntryLogin_Completed(object sender, System.EventArgs e)
        {
            EntryPassword.Focus();
        }

        /// <summary>
        /// On appuie sur Enter et on déclenche la commande AuthenticatePageVM.ConnectionCommand.Execute(null);
        /// </summary>
        private void EntryPassword_Completed(object sender, System.EventArgs e)
        {
            AuthPageVM.ConnectionCommand.Execute(null);
        }

        protected override void OnFirstSizeAllocated(double width, double height)
        {
            base.OnFirstSizeAllocated(width, height);
            // The orientation is derived from the first allocated width and height, so the layout
            // is set before any later size change.
            this.OnOrientationChanged(new PageOrientationEventArgs(PageOrientationExtention.FromSize(width, height), width, height));
        }

        public override void IsPushing()
        {
            base.IsPushing();

            EntryPassword.IsPassword = true;
        }
    }
}
