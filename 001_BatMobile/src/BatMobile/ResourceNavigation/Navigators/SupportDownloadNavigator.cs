using BatMobile.Skeleton.Authentication;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.ResourceNavigation.Navigators
{
    /// <summary>
    /// Launcher to download resources of given file uri (if supported).
    /// </summary>
    public class SupportDownloadNavigator : ResourceNavigator
    {
        /// <summary>
        /// Runs from the login screen, so no signed-in user is required.
        /// </summary>
        public override bool NeedsAuthentication => false;
        #region Constructor/Property(ies)

        /// <summary>
        /// - filePath * The path to the file.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// <inheritdoc/>
        /// * filePath The path to the file.
        /// </summary>
        public SupportDownloadNavigator(string filePath)
        {
            FilePath = filePath;
        }

        #endregion Constructor/Property(ies)

        #region ResourceNavigator

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override async Task NavigateFrontward()
        {
            Page page = Application.Current.MainPage;

            // Acts only when the main page is a NavigationPage and the authentication page is on
            // top. In any other case nothing happens.
            if (page is NavigationPage nav && CheckCurrentPageType<AuthenticationPage>(nav, out Page current))
            {
                if (current.BindingContext is AuthenticationPageViewModel authVM)
                {
                    // Takes the user name from the last path segment, up to "_database". For
                    // "a/b/user1_database.db" this gives "user1".
                    string[] segments = FilePath.Split('/');
                    string username = segments.Last().Substring(0, segments.Last().IndexOf("_database"));
                }
            }
        }
        
        /// <summary>
        /// <inheritdoc/>
        /// Predicate: Only permit the navigation if we are on the authentication page.
        /// </summary>
        /// <returns></returns>
        public override async Task<bool> FrontwardNavigationPredicate()
        {
            // Task.FromResult only wraps the result; no asynchronous work happens here.
            return await Task.FromResult(AppViewModel.Instance.GetCurrentRealPage() is AuthenticationPage);
        }

        #endregion ResourceNavigator
    }
}
