/*
 * Contract for a page view model: title, loading flag, navigation id, search model and a
 * mutex-guarded back command. InitAsync receives the parameter passed on arrival, and
 * ReverseInitAsync receives data returned from a later page. Push, pop, appear and disappear hooks
 * run around page transitions. Back navigation offers a synchronous CanGoBack alongside async
 * checks and actions.
 */
using System.Threading.Tasks;
using BatMobile.Skeleton.Navigation;
using BatMobile.SDK.Search;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.Framework
{
    public interface IPageSkeletonViewModel
    {
        string Title
        {
            get;
        }

        bool IsLoading
        {
            get; set;
        }

        string NavigationId
        {
            get;
        }

        SearchViewModel SearchViewModel
        {
            get; set;
        }

        MutexAsyncCommand GoBackCommand
        {
            get; set;
        }

        Task InitAsync (INavigationParameter initData);

        Task ReverseInitAsync (INavigationParameter returnedData);

        Task IsPoppingAsync ();

        Task IsPushingAsync ();

        void ViewIsDisappearing ();

        void ViewIsAppearing ();

        bool CanGoBack ();

        /// <summary>
        /// Returns a bool, unlike NavigateBackPhysicallyAsync, so callers can tell whether going
        /// back went ahead.
        /// </summary>
        Task<bool> NavigateBackAsync ();

        Task NavigateBackPhysicallyAsync ();

        Task<bool> CheckCanNavigateAsync ();
    }
}
