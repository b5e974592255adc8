using System.Linq;
using System.Threading.Tasks;
using BatMobile.ResourceNavigation.Navigators;
using BatMobile.Site.Reserve;
using BatMobile.Skeleton.Authentication;
using Xamarin.Forms;

namespace BatMobile.ResourceNavigation
{
	/// <summary>
	/// A Recipe to navigate through specific pages, according to given resource
	/// </summary>
	public abstract class ResourceNavigator
	{

		public const string RESOURCE_URL = "resourceUrl";

		// for support upload
		public const string SUPPORT_UPLOAD_ID = "id";

		// for support download
		public const string SUPPORT_DOWNLOAD_PATH = "path";

		// for part navigation
		public const string PART_ID      = "partId";
		public const string PART_ROOT_ID = "rootId";

		public abstract bool NeedsAuthentication { get; }

		/// <summary>
		/// True only while the loader page is on top and the real page is a T. currentPage is set
		/// either way.
		/// </summary>
		protected bool CheckCurrentPageType<T>(NavigationPage nav, out Page currentPage)
		{
			currentPage = AppViewModel.Instance.GetCurrentRealPage();
			return nav.CurrentPage is HardLoadingFakePage && currentPage is T;
		}

		/// <summary>
		/// Used to navigate back to a safe page (like home page)
		/// </summary>
		/// <returns>True is successful, false otherwise</returns>
		public async Task<bool> GoToNavigationRoot()
		{
			if (Application.Current.MainPage is NavigationPage nav)
			{
				// Stops on a ready state or on the login page. Each pass must take a page off, or
				// the loop repeats.
				while (!await FrontwardNavigationPredicate() && nav.CurrentPage.GetType() != typeof(AuthenticationPage))
				{
					// With the loader on top, the page just beneath it decides how to go back.
					var currentPage = nav.CurrentPage is HardLoadingFakePage ? 
						nav.Navigation.NavigationStack.ElementAt(nav.Navigation.NavigationStack.Count - 2) :
						nav.CurrentPage;
					if (currentPage.BindingContext is ReserveFormViewModel formVM)
					{
						// An open form that fails validation aborts the walk with false.
						if (!await formVM.ValidateFormPageAsync(false))
						{
							return false;
						}
					}
					else if (currentPage.BindingContext is Sites.SitesViewModel mainVM)
					{
						// Leaving the sites list means logging out. A refused logout returns
						// false.
						if (!await mainVM.SessionManager.LogoutAsync())
						{
							return false;
						}
					}
					else if (nav.CurrentPage is Skeleton.Framework.PageSkeleton pageSkeleton)
					{
						await pageSkeleton.ViewModel.NavigateBackAsync();
					}
					else
					{
						await AppViewModel.Instance.NavigateBackAsync();
					}
				}
				return true;
			}
			// False when the main page is not a NavigationPage.
			return false;
		}

		/// <summary>
		/// Check if current navigation state is good enough to start the frontward navigation process
		/// </summary>
		public abstract Task<bool> FrontwardNavigationPredicate();

		/// <summary>
		/// Actual frontward navigation, happens only after NavigationRoot and NavigatorPredicate are checked
		/// </summary>
		public abstract Task NavigateFrontward();
	}
}
