using BatMobile.Sites;
using BatMobile.Skeleton.Settings;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.ResourceNavigation.Navigators
{
    /// <summary>
    /// Launcher to upload resources of given parteners (if supported).
    /// </summary>
    public class SupportUploadNavigator : ResourceNavigator
    {
        /// <summary>
        /// Opens a transfer from inside the app, so a signed-in user is required.
        /// </summary>
        public override bool NeedsAuthentication => true;
        #region Constructor/Property(ies)

        /// <summary>
        /// - folderId The id of the folder to be upload.
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// <inheritdoc/>
        /// * folderId The id of the folder to be upload.
        /// </summary>
        public SupportUploadNavigator(string folderId)
        {
            FolderId = folderId;
        }

        #endregion Constructor/Property(ies)

        #region ResourceNavigator

        /// <summary>
        /// <inheritdoc/>
        /// Used method: <see cref="SettingsViewModelBase.OpenTransfertPopup(string)"/>.
        /// </summary>
        public override async Task NavigateFrontward()
        {
            Page page = Application.Current.MainPage;

            if (page is NavigationPage nav)
            {
                // From the sites page, settings is opened first so the transfer popup can be shown
                // from there.
                if (CheckCurrentPageType<SitesPage>(nav, out Page mainPage) && mainPage.BindingContext is SitesViewModel mainVM)
                {
                    await mainVM.SettingsManager.OpenSettingsAsync();
                }
                // This is a separate check, not an else branch. So if the sites step leaves
                // settings on top, the popup still opens in this same call.
                if (CheckCurrentPageType<SettingsPage>(nav, out Page settingsPage) && settingsPage.BindingContext is SettingsViewModelBase settingsVM)
                {
                    await settingsVM.OpenTransfertPopup(FolderId);
                }
            }
        }

        /// <summary>
        /// <inheritdoc/>
        /// Predicate: Do not open transfer popup if we are not in sites or settings.
        /// </summary>
        /// <returns></returns>
        public override Task<bool> FrontwardNavigationPredicate()
        {
            // Returns false when the main page is not a NavigationPage, which matches
            // NavigateFrontward doing nothing in that case.
            if (Application.Current.MainPage is NavigationPage nav)
            {
                Page page = AppViewModel.Instance.GetCurrentRealPage();
                return Task.FromResult(page is SitesPage || page is SettingsPage);
            }
            return Task.FromResult(false);
        }

        #endregion ResourceNavigator
    }
}
