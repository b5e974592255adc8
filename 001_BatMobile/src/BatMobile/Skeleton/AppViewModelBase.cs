/*
 * Runs the app shell. StartAsync wires global services, the user connection, language, image
 * loading and the global database, and Launch stores the session, hooks the navigation events and
 * pushes the main page. NavigateAsync, NavigateBackAsync and NavigateToRootAsync share the
 * _isNavigating flag and the forward/backward switches, and they call the page hooks Init,
 * ReverseInit, IsPushing and IsPopping plus analytics tracking. A HardLoadingFakePage on top of
 * the stack is handled by inserting or removing the page beneath it instead of pushing or popping.
 * The class also shows dialogs on the current page, tears down state on logout and chooses the app
 * color.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BatMobile.Demo;
using BatMobile.ResourceNavigation;
using BatMobile.ResourceNavigation.Navigators;
using BatMobile.Services;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using BatMobile.Utils;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Settings;
using BatMobile.Skeleton.Spaces;
using BatMobile.Synchronization.Services;
using Newtonsoft.Json.Linq;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using ImageService = FFImageLoading.ImageService;

namespace BatMobile.Skeleton
{
    /// <summary>
    /// Nav must be assigned, normally by StartAsync, before Launch or any Nav* event accessor is
    /// used, since those forward straight to it.
    /// </summary>
    public abstract class AppViewModelBase : IMessageService, IAuthenticationLauncher
    {
        /// <summary>
        /// IsDefaultTileColor also treats this color as a default, so a tile carrying it falls back
        /// to the DefaultAppColor resource.
        /// </summary>
        private static readonly Color ObsoleteDefaultColor = Color.FromRgb(205, 32, 101);

        protected string _appName;

        /// <summary>
        /// While false, CanNavigate rejects every forward navigation. ToggleForwardNavigation and
        /// PreventNavigation change it.
        /// </summary>
        protected bool _forwardNavigationEnabled = true;
        protected bool _backwardNavigationEnabled = true;
        /// <summary>
        /// Set to true before a push or pop starts and cleared by the Nav event handlers, or
        /// directly on the fake-page paths. While it is true, the three navigation methods do
        /// nothing.
        /// </summary>
        protected bool _isNavigating = false;
        /// <summary>
        /// Stops Logout from running twice at once. The finally block resets it even when teardown
        /// throws.
        /// </summary>
        protected bool _isLoginOut = false;

        public NavigationPage Nav { get; protected set; }

        /// <summary>
        /// NavigateBackAsync adds one entry each time it actually navigates back, null included.
        /// </summary>
        public NavigationHistory ReturnedDataHistory { get; } = new NavigationHistory();


        /// <summary>
        /// When set before Launch, it is wrapped in a ResourceNavigationParameter and becomes the
        /// main page's init data.
        /// </summary>
        protected BatMobile.ResourceNavigation.ResourceNavigator _pendingResourceNavigator;

        protected virtual async Task StartAsync(NavigationPage nav, string appName, string appTitle)
        {
            Nav = nav;
            // The title, when given, is the display name. The raw appName still names the app
            // folder.
            _appName = appTitle ?? appName;
            ApplicationServices.AppName = _appName;
            PathFactoryBase.SetAppFolderName(appName);

            //try some preloading :
            ApplicationServices.SerializerProvider = BuildSerializerProvider();
            // Awaited before the language check below, which reads UserLanguage from it.
            ApplicationServices.UserConnection = await GetUserConnection();

            await ResourceBringerService.Instance.InitializeResourceBringerAsync(string.Empty, PathFactoryBase.CacheDirectory);
            if (!string.IsNullOrEmpty(ApplicationServices.UserConnection.UserLanguage)) Translator.SetLanguage(new PlatformCulture(ApplicationServices.UserConnection.UserLanguage));
            ImageService.Instance.Initialize();
            // Routes ApplicationServices.Messager calls, such as ConfirmLogoutAsync, to this
            // instance's dialog methods.
            ApplicationServices.Messager = this;

            var updateType = UpdateInfosHelper.CheckNewVersion();
            // A major or minor version change deletes the demo folder. Other update kinds leave it
            // alone.
            if (updateType.HasFlag(UpdateOptions.Major) || updateType.HasFlag(UpdateOptions.Minor))
            {
                await DemoHelper.DeleteDemoFolderAsync();
            }

            XFormsSDK.InitServices(DisplayPopupService.Instance, ApplicationServices.ConnectionHelper, this);
            await Database.GlobalDatabaseManager.InitDatabaseAsync();
        }

        /// <summary>
        /// Retrieves user-related connection parameters, either from local cache or remote resource
        /// </summary>
        /// <returns></returns>
        protected abstract Task<IUserConnection> GetUserConnection();
        public abstract BatMobile.SDK.Utils.IReflectionHelper GetReflectionHelper();
        public abstract ISerializerProvider BuildSerializerProvider();
        public abstract SettingsViewModelBase GetSettingsViewModel(ISettingsLauncher launcher);
        public abstract Task<PageSkeleton> CreateMainPageAsync();

        /// <summary>
        /// Subscribes the three handlers, which OnMainPagePopped removes again once an
        /// AuthenticationPage becomes current, then pushes the main page as a subsequent page so
        /// the current page stays on the stack.
        /// </summary>
        public async Task Launch(Session session)
        {
            ApplicationServices.Session = session;

            NavPoppedToRoot += OnNav_PoppedToRoot;
            NavPopped += OnNav_Popped;
            NavPushed += OnNav_Pushed;

            // load main page
            var page = await CreateMainPageAsync();
            await NavigateAsync(
                page,
                true,
                initData: _pendingResourceNavigator != null ? new ResourceNavigationParameter(_pendingResourceNavigator) : null);
        }

        public void SetBarColor(Color backColor)
        {
            Nav.BarBackgroundColor = backColor;
        }

        public Color GetBarColor()
        {
            return Nav.BarBackgroundColor;
        }

        /// <summary>
        /// Adding or removing a handler goes straight to Nav's event, so Nav must not be null at
        /// that point.
        /// </summary>
        public event EventHandler<NavigationEventArgs> NavPoppedToRoot
        {
            add { Nav.PoppedToRoot += value; }
            remove { Nav.PoppedToRoot -= value; }
        }

        public event EventHandler<NavigationEventArgs> NavPopped
        {
            add { Nav.Popped += value; }
            remove { Nav.Popped -= value; }
        }

        public event EventHandler<NavigationEventArgs> NavPushed
        {
            add { Nav.Pushed += value; }
            remove { Nav.Pushed -= value; }
        }

        /// <summary>
        /// If the page now showing is the login page, the shell's handlers are detached. The flag
        /// is cleared either way so that navigation can resume.
        /// </summary>
        private void OnNav_PoppedToRoot(object sender, NavigationEventArgs e)
        {
            // main page has reappeared, we unsubscribe our global event handlers
            // this apply when we come back from a login page
            if (Nav.CurrentPage is BatMobile.Skeleton.Authentication.AuthenticationPage)
            {
                OnMainPagePopped();
            }
            _isNavigating = false;
        }

        private void OnNav_Popped(object sender, NavigationEventArgs e)
        {
            System.GC.Collect();
            if (Nav.CurrentPage is BatMobile.Skeleton.Authentication.AuthenticationPage)
            {
                OnMainPagePopped();
            }
            _isNavigating = false;
        }

        private void OnNav_Pushed(object sender, NavigationEventArgs e)
        {
            _isNavigating = false;
        }

        /// <summary>
        /// Returns the page just under the top one. With the stack [Home, Detail, Fake] it gives
        /// Detail, so it needs at least two pages.
        /// </summary>
        private Xamarin.Forms.Page GetPreviousHardLoadingPage()
        {
            return Nav.Navigation.NavigationStack.ElementAt(
                Nav.Navigation.NavigationStack.Count - 2);
        }

        /// <summary>
        /// All clauses must hold. When canNavToSameType is false and a current page exists, the
        /// target's type must differ from it. Both pages must be IPageSkeleton, and their
        /// view-model NavigationIds must differ. Example: pushing a second page of the current type
        /// with canNavToSameType false returns false.
        /// </summary>
        protected bool CanNavigate(Page target, bool canNavToSameType)
        {
            return _forwardNavigationEnabled
                && (!(!canNavToSameType && Nav.CurrentPage != null) || Nav.CurrentPage.GetType() != target.GetType())
                && Nav.CurrentPage is IPageSkeleton currPage 
                && target is IPageSkeleton newPage 
                && !string.Equals(currPage?.ViewModel?.NavigationId, newPage?.ViewModel?.NavigationId);
        }

        protected virtual void OnNavPopping(INavigationParameter returnedData)
        {
            // The popup close is started but not awaited.
            var dummy = DisplayPopupService.Instance.CloseAllPopupAsync();

            if (Nav.CurrentPage is PageSkeleton currentPage)
            {
                currentPage.IsPopping();
            }

            // The page below the real current page gets the returned data. With [Home, Detail,
            // Fake], the real page is Detail at index 1, so Home at index 0 is re-initialised and
            // tracked.
            if (Nav.Navigation.NavigationStack[Nav.Navigation.NavigationStack.IndexOf(GetCurrentRealPage()) - 1] is PageSkeleton returnedPage)
            {
                returnedPage.ReverseInit(returnedData);
                SegmentAnalyticsService.TrackPage(returnedPage);
            }
        }

        /// <summary>
        /// NavigateAsync calls this after the push or insert, so Init runs on a page that is
        /// already in the stack.
        /// </summary>
        protected virtual void OnNavPushing(PageSkeleton target, PageSkeleton fromPage, INavigationParameter initData)
        {
            var dummy = DisplayPopupService.Instance.CloseAllPopupAsync();

            fromPage.IsPushing();
            target.Init(initData);
            SegmentAnalyticsService.TrackPage(target);
        }

        /// <summary>
        /// Returns false when going back is disabled, fewer than two pages exist, a navigation is
        /// in progress, the current page is a main page, or the page's view model declines. It
        /// returns true once the pop or removal has been done.
        /// </summary>
        public async Task<bool> NavigateBackAsync(INavigationParameter returnedData = null)
        {
            if (!CanGoBack()) return false;

            if (!_isNavigating && !IsMainPage(Nav.CurrentPage))
            {
                var previousPage = Nav.CurrentPage;
                if (previousPage is PageSkeleton currPage && currPage.ViewModel != null &&
                    !await currPage.ViewModel.CheckCanNavigateAsync())
                {
                    return false;
                }

                _isNavigating = true;
                ReturnedDataHistory.Add(returnedData);
                // Runs before the stack changes, because OnNavPopping finds the returned page from
                // the current stack layout.
                OnNavPopping(returnedData);
                if (Nav.CurrentPage is HardLoadingFakePage)
                {
                    // With a fake loading page on top, the page beneath it is removed instead of
                    // popping. The flag is cleared here because this path does not pass through
                    // PopAsync, whose Popped handler clears it otherwise.
                    Nav.Navigation.RemovePage(GetPreviousHardLoadingPage());
                    _isNavigating = false;
                }
                else
                {
                    await Nav.Navigation.PopAsync();
                }
                return true;
            }
            return false;
        }

        public bool CanGoBack()
        {
            // A null Nav or Navigation makes the lifted comparison false, so this returns false
            // instead of throwing.
            return Nav?.Navigation?.NavigationStack.Count > 1 && _backwardNavigationEnabled;
        }

        public void ToggleBackwardNavigation(bool? enable = null)
        {
            // Null flips the current value. Otherwise the given value is stored.
            _backwardNavigationEnabled = enable ?? !_backwardNavigationEnabled;
        }

       /// <summary>
       /// Steps: guard, view-model veto, push (or insert under a fake page), page hooks, then
       /// optional removal of the previous page. Example: with [Home, List], NavigateAsync(Detail,
       /// false) ends as [Home, Detail], and List receives IsPopping.
       /// </summary>
       public async Task NavigateAsync(PageSkeleton target, bool isSubsequentPage = true, bool canNavToSameType = false, INavigationParameter initData = null)
        {
            if (!CanNavigate(target, canNavToSameType)) return;
            if (!_isNavigating)
            {
                var current = Nav.CurrentPage as PageSkeleton;
                if (current.ViewModel != null && !await current.ViewModel.CheckCanNavigateAsync())
                {
                    return;
                }

                _isNavigating = true;
                if (current is HardLoadingFakePage)
                {
                    // Placing the target under the fake loading page keeps the fake page visible.
                    // No Pushed event clears the flag here, so it is cleared directly.
                    Nav.Navigation.InsertPageBefore(target, current);
                    _isNavigating = false;
                }
                else
                {
                    await Nav.Navigation.PushAsync(target);
                }

                OnNavPushing(target, current, initData);

                // The Contains check covers the case where the page was already removed from the
                // stack.
                if (!isSubsequentPage && Nav.Navigation.NavigationStack.Contains(current))
                {
                    current.IsPopping();
                    Nav.Navigation.RemovePage(current);
                }
            }
        }

        public async Task NavigateToRootAsync()
        {
            if (!_isNavigating)
            {
                _isNavigating = true;

                // The root gets ReverseInit(null) before the pop. OnNav_PoppedToRoot clears the
                // flag afterwards.
                var rootTarget = Nav.Navigation.NavigationStack[0] as PageSkeleton;
                if (rootTarget != null)
                {
                    rootTarget.ReverseInit(null);
                    SegmentAnalyticsService.TrackPage(rootTarget);
                }

                await Nav.Navigation.PopToRootAsync();
            }
        }

        public void ToggleForwardNavigation(bool? enable = null)
        {
            _forwardNavigationEnabled = enable ?? !_forwardNavigationEnabled;
        }

        /// <summary>
        /// The value is passed unchanged to both toggles, so true enables both directions and false
        /// disables both.
        /// </summary>
        public void PreventNavigation(bool enable)
        {
            ToggleForwardNavigation(enable);
            ToggleBackwardNavigation(enable);
        }

        public abstract bool CanNavigateToHome();
        public abstract Task NavigateToHomeAsync();
        protected abstract bool IsMainPage(Page currentPage);

        /// <summary>
        /// With a fake loading page on top, this returns the page under it. With [Home, Detail,
        /// Fake], the index is 2 − 1 = 1, giving Detail. Otherwise it returns the current page.
        /// </summary>
        public Page GetCurrentRealPage() 
        {
            int currentIndex = Nav.Navigation.NavigationStack.IndexOf(Nav.CurrentPage) -1 ;
            bool canAccessLast = Nav.Navigation.NavigationStack.Count > currentIndex && currentIndex >= 0;
            return Nav.CurrentPage is HardLoadingFakePage && canAccessLast ? Nav.Navigation.NavigationStack.ElementAt(currentIndex) : Nav.CurrentPage;
        }

        public void SetCurrentPageIsLoading(bool isLoading)
        {
            // Does nothing when the current page is not a PageSkeleton or has no view model.
            if (Nav.CurrentPage is PageSkeleton dynamicHeaderPage && dynamicHeaderPage.ViewModel != null)
            {
                dynamicHeaderPage.ViewModel.IsLoading = isLoading;
            }
        }

        /// <summary>
        /// Launch subscribes these handlers again on the next launch.
        /// </summary>
        protected void OnMainPagePopped()
        {
            NavPoppedToRoot -= OnNav_PoppedToRoot;
            NavPopped -= OnNav_Popped;
            NavPushed -= OnNav_Pushed;
        }

        /// <summary>
        /// Shows a confirmation message (confirm/cancel) and return true if user did confirm
        /// </summary>
        public async Task<bool> ConfirmLogoutAsync(string title = null, string msg = null, string y = null, string n = null)
        {
            return await ApplicationServices.Messager.MessageAsync(title ?? Wording.Skeleton.logoutTitle, msg ?? Wording.Skeleton.logoutMsg, y ?? Wording.Skeleton.yes, n ?? Wording.Skeleton.no);
        }

        /// <summary>
        /// Runs only when no logout is in progress and both a user connection and a session exist.
        /// Clearing and saving the refresh token comes first. The return to root is posted to the
        /// main thread and not awaited. Fetch and export work is then cancelled before the user
        /// database is closed and the caches cleared. Any exception ends the teardown silently, and
        /// later steps are skipped.
        /// </summary>
        public async Task Logout()
        {
            if (!_isLoginOut && ApplicationServices.UserConnection != null && ApplicationServices.Session != null)
            {
                _isLoginOut = true;
                try
                {
                    ApplicationServices.UserConnection.RefreshToken = null;
                    await ApplicationServices.UserConnection.Save();

                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await AppViewModel.Instance.NavigateToRootAsync();
                    });

                    await Site.Flags.FetchSitesSequencesService.Instance.CancelCurrentFetchCycleAsync();

                    //also cancel export pipelines
                    await CronService.Instance.CancelTaskAsync("Fetch_ExportPipelines");

                    await Database.UserSpaceDatabaseManager.Instance.CloseDatabaseAsync();
                    BatMobile.Skeleton.Save.SerializationCache.Instance.Flush();
                    MinuteElementsClipboardManager.Clear();


                    ApplicationServices.Session = null;

                    BatMobile.Site.NoteImport.NotePickerPopup.BrowsedToSite = false;

                    SegmentAnalyticsService.CloseSession();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _isLoginOut = false;
                }
            }
        }

        /// <summary>
        /// Both overloads show the alert on whatever page is current.
        /// </summary>
        public async Task<bool> MessageAsync(string title, string msg, string acceptButton, string cancelButton)
        {
            return await Nav.CurrentPage.DisplayAlert(title, msg, acceptButton, cancelButton);
        }

        public async Task MessageAsync(string title, string msg, string closeButton)
        {
            await Nav.CurrentPage.DisplayAlert(title, msg , closeButton);
        }

        protected static bool IsDefaultTileColor(Color color)
        {
            // Counts the default Color value, the DefaultAppColor resource and the older default
            // color as default.
            return color == default || color == (Color)Xamarin.Forms.Application.Current.Resources["DefaultAppColor"] || color == ObsoleteDefaultColor;
        }

        /// <summary>
        /// Resolution order: first the server template's CustomTileColor, fetched only with
        /// internet access, then the user connection's cached CustomColor, then the DefaultAppColor
        /// resource. A default-like color from either source is replaced by the resource.
        /// SpaceAccessForbiddenException is rethrown, and any other failure falls through to the
        /// cached color.
        /// </summary>
        public static async Task<Color?> GetCustomColorAsync(Session session)
        {
            JObject colorJson;

            try
            {
                ApplicationTemplateService applicationTemplateService = new ApplicationTemplateService(session?.Space?.SourceId);
                colorJson = Connectivity.NetworkAccess == NetworkAccess.Internet ? await applicationTemplateService.GetApplicationTemplateAsync().NoSync() : null;
            }
            catch (SpaceAccessForbiddenException)
            {
                throw;
            } 
            catch (WebException)
            {
                // returns default color. It's not that bad news...
                colorJson = null;
            }
            catch (Exception)
            {
                colorJson = null;
            }

            if (colorJson != null)
            {
                var color = Color.FromHex(colorJson.Value<string>("CustomTileColor"));
                return IsDefaultTileColor(color) ? (Color?)Xamarin.Forms.Application.Current.Resources["DefaultAppColor"] : color;
            }

            if (ApplicationServices.UserConnection?.CustomColor is Color customColor)
            {
                return IsDefaultTileColor(customColor) ? (Color?)Xamarin.Forms.Application.Current.Resources["DefaultAppColor"] : customColor;
            }

            return (Color?)Xamarin.Forms.Application.Current.Resources["DefaultAppColor"];
        }

        /// <summary>
        /// The background picture that fits the screen: the landscape one when wider than high.
        /// </summary>
        public string GetOrientedBackground(double width, double height) => width > height ? "background_landscape.png" : "background_portrait.png";

        /// <summary>
        /// A null color is ignored. Otherwise both the navigation bar and the app-wide color are
        /// updated.
        /// </summary>
        public void SetBackgroundColor(Color? backgroundColor)
        {
            if (backgroundColor != null)
            {
                this.SetBarColor(backgroundColor.Value);
                BatMobile.Resources.Colors.UpdateAppColor(backgroundColor.Value);
            }
        }

        /// <summary>
        /// Without a session, nothing is applied and Color.Default is returned. A demo session
        /// always uses the DefaultAppColor resource, and any other session uses
        /// GetCustomColorAsync.
        /// </summary>
        public async Task<Color> UpdateAppColorAsync(Session session = null)
        {
            Color appColor = Color.Default;

            Session currentSession = session ?? ApplicationServices.Session;
            if (currentSession != null)
            {
                if (currentSession.IsDemoSession)
                {
                    appColor = (Color)Xamarin.Forms.Application.Current.Resources["DefaultAppColor"];
                }
                else
                {
                    Color? customColor = await GetCustomColorAsync(currentSession);
                    appColor = customColor.Value;
                }

                SetBackgroundColor(appColor);
            }

            return appColor;
        }
    }   
}
