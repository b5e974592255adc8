/*
 * Singleton application view model that supplies the app-specific parts of
 * Skeleton.AppViewModelBase: the serialized user connection, the sites page as main page, the
 * settings view model, the reflection helper and the JSON serializer provider. InitializeAsync
 * sets up the license and runs StartAsync once. LaunchNavigation handles incoming resource
 * navigators: it refuses support downloads, runs navigation behind a temporary loading page when
 * authentication allows it, or parks the navigator in _pendingResourceNavigator while the
 * authentication page is showing. Home navigation and its availability check both target SitesPage
 * for subcontractors and MultiModulesPage for other users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.ResourceNavigation.Navigators;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using BatMobile.SkeletonImpl.Settings;
using BatMobile.SkeletonImpl.Users;
using SelmeRia;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using BatMobile.Services;
using BatMobile.ResourceNavigation;

namespace BatMobile
{
    public class AppViewModel: Skeleton.AppViewModelBase
    {
        /// <summary>
        /// Set only after StartAsync completes, so if StartAsync throws, a later call tries the
        /// whole initialization again.
        /// </summary>
        private bool _appInitialized = false;
        /// <summary>
        /// volatile so that a thread reading the field outside the lock sees a fully constructed
        /// instance.
        /// </summary>
        private static volatile AppViewModel _instance;
        private static readonly object _instanceLock = new object();

        public static AppViewModel Instance
        {
            get
            {
                // The first null check skips the lock once the instance exists; the second, inside
                // the lock, stops two threads that both passed the first check from each creating
                // an instance.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AppViewModel();
                        }
                    }
                }

                return _instance;
            }
        }

        #region Methods

        protected override async Task<Skeleton.IUserConnection> GetUserConnection()
        {
            return await SkeletonImpl.Users.SerializedUserConnection.Instance;
        }

        protected override bool IsMainPage(Page currentPage)
        {
            return currentPage is Sites.SitesPage;
        }

        public async Task InitializeAsync(NavigationPage nav)
        {
            if (!_appInitialized)
            {
                // License setup runs before StartAsync and, like it, sits behind the
                // _appInitialized guard.
                Lormevik.InitializeLicense(2, "EXAMPLE LICENSEE", AppSettingsManager.Settings[AppSetting.LormevikMail, ""], AppSettingsManager.Settings[AppSetting.LormevikKey, Device.RuntimePlatform]);
                await StartAsync(nav, Wording.General.appName, Wording.General.appTitle);
                _appInitialized = true;
            }
        }

        public override SDK.Utils.IReflectionHelper GetReflectionHelper()
        {
            return DependencyService.Get<SDK.Utils.IReflectionHelper>();
        }

        public override Skeleton.Settings.SettingsViewModelBase GetSettingsViewModel(Skeleton.Settings.ISettingsLauncher launcher = null)
        {
            return new SettingsViewModel(launcher);
        }

        public override async Task<Skeleton.Framework.PageSkeleton> CreateMainPageAsync()
        {
            return new Sites.SitesPage(new Sites.SitesViewModel());
        }

        public async Task LaunchNavigation(ResourceNavigator resourceNav)
        {
            // Any previously parked navigator is dropped on every call; only the
            // authentication-page branch below stores a new one.
            _pendingResourceNavigator = null;
            
            // A null navigator, or a main page that is not a NavigationPage, ends in the error
            // message of the final else branch.
            if (resourceNav != null && Application.Current.MainPage is NavigationPage nav)
            {
                // Support download navigators are always refused with an alert, whatever the
                // session state.
                if (resourceNav is SupportDownloadNavigator)
                {
                    Instance.Nav.CurrentPage.DisplayAlert(Wording.Skeleton.error, Wording.Skeleton.nonAuthorizedAction, Wording.Skeleton.ok);
                    return;
                }

                Skeleton.Authentication.Session currentSession = Skeleton.ApplicationServices.Session;

                // Proceeds when no authentication is needed, or when it is needed and a non-demo
                // session exists; for example, a demo session with an authenticated resource skips
                // this branch.
                if ((resourceNav.NeedsAuthentication && currentSession != null && !currentSession.IsDemoSession) || resourceNav.NeedsAuthentication == false)
                {
                    // The loading page is pushed first so the navigator's moves happen beneath it;
                    // the closing PopAsync removes whatever page is then on top of the stack.
                    HardLoadingFakePage fakePage = new HardLoadingFakePage();
                    await Instance.NavigateAsync(fakePage);

                    // NavigateFrontward runs only if reaching the navigation root succeeded, but
                    // the closing pop runs either way.
                    if (await resourceNav.GoToNavigationRoot())
                    {
                        await resourceNav.NavigateFrontward();
                    }
                    
                    await Nav.Navigation.PopAsync();
                }
                else if (resourceNav.NeedsAuthentication && nav.CurrentPage.BindingContext is Skeleton.Authentication.AuthenticationPageViewModel)
                {
                    // Kept only when authentication is needed and the authentication page is
                    // showing; otherwise, such as a demo session on another page, the navigator is
                    // silently dropped.
                    _pendingResourceNavigator = resourceNav;
                }
            }
            else
            {
                await Instance.MessageAsync(Wording.Skeleton.resourceError , Wording.Skeleton.cantInterpret, Wording.Skeleton.ok);
            }
        }

        public override async Task NavigateToHomeAsync()
        {
            // Does nothing when there is nothing to go back to or a navigation is already running.
            if (CanGoBack() && !_isNavigating)
            {
                Type type = Skeleton.Users.UserExtensions.IsSubcontractor(Skeleton.ApplicationServices.Session.CurrentUser) ?
                    typeof(Sites.SitesPage) : typeof(Modules.MultiModulesPage);

                // Goes back one level per pass, through the page's own view model when it is a
                // PageSkeleton so that page can refuse, and stops as soon as any step returns
                // false.
                while (Nav.CurrentPage.GetType() != type)
                {
                    bool canContinue = true;
                    if (Nav.CurrentPage is Skeleton.Framework.PageSkeleton page)
                    {
                        canContinue = await page.ViewModel.NavigateBackAsync();
                    }
                    else
                    {
                        canContinue = await NavigateBackAsync();
                    }

                    if (!canContinue)
                    {
                        return;
                    }
                }
            }
        }

        public override bool CanNavigateToHome()
        {
            // Excludes the current page, so being on the home page returns false unless another
            // home page lies deeper; with an empty stack Take(-1) yields nothing and the result is
            // false.
            IEnumerable<Page> allPagesBeforeCurrent =
                Nav.Navigation.NavigationStack.Take(Nav.Navigation.NavigationStack.Count - 1);

            Type type = Skeleton.Users.UserExtensions.IsSubcontractor(Skeleton.ApplicationServices.Session.CurrentUser) ?
                typeof(Sites.SitesPage) : typeof(Modules.MultiModulesPage);

            // Matches the exact type only, so a subclass of the home page does not count.
            return allPagesBeforeCurrent.Where(page => page.GetType() == type).Any();
        }

        public override Skeleton.Save.ISerializerProvider BuildSerializerProvider()
        {
            // Candidate types come from this assembly and from the entry assembly reported by the
            // reflection helper.
            List<Type> types = new List<Type>(SolbeRia.XForms.SDK.Utils.Tools.GetTypes(GetType().GetTypeInfo().Assembly));
            types.AddRange(SolbeRia.XForms.SDK.Utils.Tools.GetTypes(GetReflectionHelper().GetEntryAssembly()));

            // List<string> joins the candidates here and then goes through the same class and
            // Serializable filter as the others.
            types.Add(typeof(List<string>));

            // Known types are classes carrying SerializableAttribute, inherited attributes
            // included, with missing type info counted as excluded, plus every class in
            // SolbeRia.Forms.Core whatever its attributes.
            return new Skeleton.Save.JsonSerializerProvider(new KnownTypesBinder(types
                .Where(t => (t.GetTypeInfo()?.IsClass ?? false) &&
                            (t.GetTypeInfo()?.GetCustomAttributes(typeof(SerializableAttribute), true)?.Any() ?? false))
                .Concat(Assembly.Load("SolbeRia.Forms.Core").GetTypes().Where(t => t.GetTypeInfo().IsClass).ToList())
            ));
        }

        #endregion
    }
}
