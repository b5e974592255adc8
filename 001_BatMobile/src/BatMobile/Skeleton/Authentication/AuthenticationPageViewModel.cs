/*
 * Drives the sign-in screen: it holds the typed credentials and the remember-me choice, and turns
 * each connection attempt into a launched session or a message for the user. On load it warns on
 * Android versions below 7.1, moves a stored password into the form, and tries an automatic login
 * when the stored user connection allows it. Manual, automatic and demo attempts all go through
 * HandleConnectionAsync, which launches online, launches locally or reports the failure.
 * Exceptions from these attempts go to HandleConnectionExceptionAsync. After a granted manual or
 * automatic login, SaveCurrentUserInfosAsync stores or erases the user connection according to
 * RememberMe.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BatMobile;
using BatMobile.CouchDB.Connection;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Services;
using BatMobile.Services.Messager;
using BatMobile.SDK.Utils.Security;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Users;
using BatMobile.SDK.Utils;
using SolbeRia.PCL.SDK.Authentication;
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace BatMobile.Skeleton.Authentication
{
    public class AuthenticationPageViewModel : PageSkeletonViewModelBase
    {
        /// <summary>
        /// Guards ViewIsAppearing so app initialization and InitAsync run only on the first
        /// appearance.
        /// </summary>
        private bool _isInitialized;

        protected AuthenticationHelper _authHelper;
        /// <summary>
        /// Starts true, so credentials are stored after a granted login unless the user switches it
        /// off.
        /// </summary>
        protected bool _rememberMe = true;


        // userName

        protected string _username;

        public string Username
        {
            get { return _username; }
            set
            {
                // Lower-cased so a stored name matches later logins whatever casing was typed,
                // e.g. "John" becomes "john"; null stays null.
                _username = value?.ToLower(); // toLower to avoid reconnection issue due to case sensitive
                OnPropertyChanged("Username");
            }
        }

        protected string _password;

        public string Password
        {
            get { return _password; }
            set { _password = value; OnPropertyChanged("Password"); }
        }

        public bool RememberMe
        {
            get { return _rememberMe; }
            set { _rememberMe = value; OnPropertyChanged("RememberMe"); }
        }

        public override string Title { get => Wording.General.appTitle; }
        public override string NavigationId { get => "auth"; }

        public Command SwitchRememberMeCommand { get; set; }
        public ICommand ConnectionCommand { get; protected set; }

        public MutexAsyncCommand StartDemoModeCommand { get; set; }

        public MutexAsyncCommand OpenHelpPopupCommand { get; set; }
        public MutexAsyncCommand OpenForgotPasswordCommand { get; set; }


        /// <summary>
        /// IsHardLoading starts true and LoadVMAsync clears it once the automatic login attempt is
        /// over.
        /// </summary>
        public AuthenticationPageViewModel() : base(true)
        {
            _authHelper = new AuthenticationHelper(AppViewModel.Instance);
            IsHardLoading = true;
            ConnectionCommand = new Command(async () => await TryConnectionAsync(false));
            // The demo can only start while no other attempt is loading; OnLoaded re-evaluates
            // this predicate.
            StartDemoModeCommand = new MutexAsyncCommand(StartDemoModeAsync, () => IsNotLoading);
            OpenHelpPopupCommand = new MutexAsyncCommand(async () => await ApplicationServices.DisplayContactPopup());
            ShowEasterEggCommand = new MutexAsyncCommand(async () => await ShowEasterEggAsync());
            OpenForgotPasswordCommand = new MutexAsyncCommand(OpenForgotPasswordUriAsync);
            SwitchRememberMeCommand = new Command(() => RememberMe = !RememberMe);
        }

        private async Task OpenForgotPasswordUriAsync()
        {
            ServerSettings serverSettings = new ServerSettings();
            // The reset page lives on the default server API under the web service name, not on a
            // server chosen by the user.
            string url = UrlBuilder.Combine(serverSettings.DefaultHostApi,
                                            serverSettings.DefaultWebServiceName,
                                            WSConsts.FORGET_PASSWORD);

            if (!string.IsNullOrWhiteSpace(Username))
            {
                // A non-blank username is passed on as a query parameter, e.g. "…?username=john",
                // so the reset form can be prefilled.
                url += "?username=" + Username;
            }

            await SolbeRia.XForms.SDK.Utils.Tools.OpenInBrowser(url);
        }

        private async Task StartDemoModeAsync()
        {
            IsLoading = true;

            try
            {
                // The result says whether demo data was imported now; it decides below whether the
                // demo user gets a new identity.
                bool imported = await ApplicationServices.DemoHelper.ImportDataFolderIfNeeded();

                // The demo database must be opened for the demo user and space before the demo is
                // initialized and the current user is read from it.
                await UserSpaceDatabaseManager.InitDatabaseAsync(Session.DEMO_USERID, Session.DEMO_SPACE);

                await UserSpaceDatabaseManager.Instance.InitDemoAsync();

                UserDto user = await UsersAccessor.GetCurrentUserAsync();

                if (imported)
                {
                    // After a fresh import, the user record is deleted and saved again under a new
                    // Guid, so this demo install gets its own user ID.
                    await GenericSaver.Delete(user);
                    user.Id = Guid.NewGuid().ToString(); // Reset ID
                    await user.SaveForImport();
                }

                Session session = await Session.GetNewDemoSessionAsync(user);
                ServerSettings defaultServerSettings = new ServerSettings();
                // The OAuth2 service is pointed at the default server endpoints even in demo mode,
                // so later token calls have a target.
                OAuth2Service.Instance.Init(defaultServerSettings.DefaultHostApi,
                                            defaultServerSettings.DefaultWebServiceName,
                                            WSConsts.OAUTH2_LOGIN,
                                            WSConsts.OAUTH2_REFRESH,
                                            WSConsts.OAUTH2_EXCHANGE);

                await ApplicationServices.DemoHelper.LoadAsync();

                // The demo session is passed in, so HandleConnectionAsync uses it instead of
                // building a new one. No user infos are saved for the demo.
                bool accesGranted = await HandleConnectionAsync(new AuthenticationInfos(AuthenticationResult.Success, user), session);
            }
            catch (Exception e)
            {
                await HandleConnectionExceptionAsync(e);
            }

            // Runs after success and after a handled exception, so loading always ends.
            IsLoading = false;
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, System.Threading.CancellationToken ct = default)
        {
            IsHardLoading = true;

            // Warns, then waits for the message to close, on Android below 7.1: 6.x and 7.0 get
            // the warning, 7.1 and 8.0 do not. Loading goes on either way.
            if (Device.RuntimePlatform == Device.Android &&
                (Xamarin.Essentials.DeviceInfo.Version.Major < 7 ||
                 (Xamarin.Essentials.DeviceInfo.Version.Major == 7 && Xamarin.Essentials.DeviceInfo.Version.Minor < 1)))
            {
                await MessagerServices.ShowAndWaitForMessageAsync(Wording.Skeleton.warning, Wording.Business.warningSupportAndroid71);
            }

            // Prefills the form from the stored connection before any automatic attempt.
            InitializeUserConnection(ApplicationServices.UserConnection);

            if (ApplicationServices.UserConnection.CanConnect())
            {
                // An automatic attempt uses the stored refresh token instead of the typed
                // credentials.
                await TryConnectionAsync(true);
            }

            IsHardLoading = false;
        }

        protected override Task ReverseLoadVMAsync(INavigationParameter returnedData, System.Threading.CancellationToken ct = default)
        {
            // Coming back to this page clears the credentials left from the previous session.
            Username = string.Empty;
            Password = string.Empty;
            return base.ReverseLoadVMAsync(returnedData, ct);
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // The can-execute state of the demo command depends on IsNotLoading, so it is
            // refreshed once the page is loaded.
            StartDemoModeCommand.ChangeCanExecute();
        }

        protected void InitializeUserConnection(IUserConnection uc)
        {
            if (uc != null)
            {
                // Done before Username is copied, so an older stored password is moved into the
                // form first.
                InitializeWithObsoleteUserConnection(uc);
                Username = uc.Username;
            }
        }

        protected void InitializeWithObsoleteUserConnection(IUserConnection uc)
        {
            if (uc?.Password != null)
            {
                // An older stored connection may still hold an encrypted password. It is decrypted
                // into the form, removed from the connection and the connection is saved, so it is
                // moved only once.
                Password = uc.Password.Decrypt();
                uc.Password = null;
                uc.Save();
            }
        }

        protected async Task TryConnectionAsync(bool isAuto = false)
        {
            IsLoading = true;

            try
            {
                AuthenticationInfos res;

                if (isAuto)
                {
                    // Try automatic login with RefreshToken
                    res = await _authHelper.TryAutoConnectionAsync();
                }
                else
                {
                    // Try login/password
                    Username = Username?.Trim() ?? string.Empty;
                    // The name is trimmed and, through the setter, lower-cased before it is sent,
                    // e.g. " John " becomes "john".
                    res = await _authHelper.TryConnectionAsync(Username, Password);
                }


                bool accesGranted = await HandleConnectionAsync(res);

                // Store userInfos
                if (accesGranted)
                {
                    // Only granted logins are stored. The refresh token saved here is the one the
                    // next automatic attempt uses.
                    await SaveCurrentUserInfosAsync(res.User, res.Space, res.RefreshToken);
                }
            }
            catch (SpaceAccessForbiddenException)
            {
                // No error message is shown for a forbidden space.
                IsLoading = false;
                // A forbidden space shows no message; loading is reset before the early return
                // skips the final reset.
                return;
            }
            catch (Exception e)
            {
                await HandleConnectionExceptionAsync(e);
            }

            IsLoading = false;
        }

        protected async Task<bool> HandleConnectionAsync(AuthenticationInfos result, Session session = null)
        {
            // Success is checked before LocalSuccess, so a result carrying both flags takes the
            // online path.
            if (result.AuthenticationResult.HasFlag(AuthenticationResult.Success))
            {
                // Redirect to application
                session = session ?? await Session.GetNewSessionAsync(result.User, result.Space);

                Xamarin.Forms.Color c = await AppViewModel.Instance.UpdateAppColorAsync(session);
                // The colour is kept on this view model because SaveCurrentUserInfosAsync stores
                // it with the connection.
                CustomColor = c;

                // Launch user
                await _authHelper.LaunchUserAsync(session);

                return true;
            }
            else if (result.AuthenticationResult.HasFlag(AuthenticationResult.LocalSuccess))
            {
                var raw = await LazySerialization.GetAsync<SerializedServerState>(SerializedServerState.ID);
                SerializedServerState state = raw;
                bool offState = state?.Status == ServerStateStatus.Off;

                // A stored server state of Off refuses local login and returns false without
                // clearing the password.
                if (offState == true)
                {
                    // If server is off, ask local login
                    await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.offLineModeError, Wording.Skeleton.offLineModeReason, Wording.Skeleton.ok);
                    return false;
                }
                else
                {
                    // Redirect to application
                    session = session ?? await Session.GetNewSessionAsync(result.User, result.Space);

                    Xamarin.Forms.Color c = await AppViewModel.Instance.UpdateAppColorAsync(session);
                    CustomColor = c;

                    if (result.AuthenticationResult.HasFlag(AuthenticationResult.SSLTrustFailure))
                    {
                        // This SSL warning is started without awaiting, so the local launch below
                        // goes ahead while it shows.
                        _ = ApplicationServices.Messager.MessageAsync(Wording.Skeleton.connecFailedTitle,
                                                                      Wording.Skeleton.noInternetConnection + " " + await AuthenticationResult.SSLTrustFailure.ToSingleMessageAsync(),
                                                                      Wording.Skeleton.ok);
                    }

                    // Launch local user
                    await _authHelper.LaunchLocalUserAsync(ApplicationServices.UserConnection.Space);

                    return true;
                }
            }
            else
            {
                // Failure branches are checked in order Cancel, UnauthorizedUserType, then
                // everything else. Cancel shows nothing.
                if (result.AuthenticationResult.HasFlag(AuthenticationResult.Cancel))
                {
                    // Global cancel, abort process
                }
                else if (result.AuthenticationResult.HasFlag(AuthenticationResult.UnauthorizedUserType))
                {
                    await MessagerServices.ShowMessageAsync(Wording.Skeleton.connecFailedTitle,
                                                            Wording.Business.unauthorizedIndividualUserMessage,
                                                            new MessageLabel(Wording.Skeleton.hereLink,
                                                                             ApplicationServices.ServerMetadata.ObvobexUrl,
                                                                             MessageLabelType.Link),
                                                            ".");
                }
                else
                {
                    // Every flag set in the result adds its own message, e.g. two failure flags
                    // give two sentences joined by a space.
                    await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.connecFailedTitle,
                                                                    await result.AuthenticationResult.ToMultiMessageAsync(),
                                                                    Wording.Skeleton.ok);
                }

                // Every failed result clears the password, including a cancelled one.
                Password = string.Empty;
            }

            return false;
        }

        protected async Task HandleConnectionExceptionAsync(Exception e)
        {
            // A 400 from the API comes from a refresh token that has expired or is invalid. The
            // token is dropped with no message, so the next start does not retry it.
            if (e is ApiException ae && ae.StatusCode == System.Net.HttpStatusCode.BadRequest) // 400
            {
                // Trying to reconnect with an expired/invalid refreshtoken, no need to show message, just erase the refreshtoken
                ApplicationServices.UserConnection.RefreshToken = null;
            }
            else
            {
                string message = Wording.Skeleton.authenticationUnknownError;
                // A malformed server URI gets its own message. Every other exception gets the
                // generic authentication error.
                if (e is UriFormatException)
                {
                    message = Wording.Skeleton.uriMalformedError;
                }
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.connecFailedTitle, message, Wording.Skeleton.ok);
            }
        }

        protected async Task SaveCurrentUserInfosAsync(UserDto user, SpaceDto space, string refreshToken)
        {
            // With RememberMe on, the refresh token is encrypted before it is stored together with
            // user, space and colour. With it off, any stored connection is erased, so no
            // automatic login happens next time.
            if (RememberMe)
            {
                // On the fly encrypt the refresh token
                EncryptedString encryptedToken = new EncryptedString();
                encryptedToken.Encrypt(refreshToken);

                ApplicationServices.UserConnection.SetInfos(user.Id, user.Username, space, encryptedToken, CustomColor);
                await ApplicationServices.UserConnection.Save();
            }
            else
            {
                await ApplicationServices.UserConnection.Erase();
            }
        }

        public override async void ViewIsAppearing()
        {
            base.ViewIsAppearing();

            if (!_isInitialized)
            {
                _isInitialized = true;
                // The main page is passed as a NavigationPage, or null if it is some other page
                // type. App initialization runs before this page's own InitAsync.
                await AppViewModel.Instance.InitializeAsync(Application.Current.MainPage as NavigationPage);
                await InitAsync();
            }
        }

        public override bool CanGoBack()
        {
            // This page is the entry point, so back navigation from it is refused.
            return false;
        }

        public MutexAsyncCommand ShowEasterEggCommand { get; set; }

        private bool _isEasterEggVisible = false;
        public bool IsEasterEggVisible
        {
            get { return _isEasterEggVisible; }
            set { _isEasterEggVisible = value; OnPropertyChanged("IsEasterEggVisible"); }
        }

        private bool _canDisPlayEasterEgg = false;
        /// <summary>
        /// The first tap only arms the flag and keeps the egg hidden for 2 s. Every later tap shows
        /// it for 5 s, then hides it.
        /// </summary>
        private async Task ShowEasterEggAsync()
        {

            IsEasterEggVisible = _canDisPlayEasterEgg;
            _canDisPlayEasterEgg = true;

            await Task.Delay(IsEasterEggVisible ? 5000 : 2000);

            IsEasterEggVisible = false;
        }


    }
}
