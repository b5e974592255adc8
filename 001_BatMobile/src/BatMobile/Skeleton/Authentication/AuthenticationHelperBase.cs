/*
 * Decides whether a user may sign in, first against the server and otherwise against data stored
 * on the device, and hands sessions to the injected launcher. TryToConnectAsync sets service
 * credentials, fetches the current user, opens that user's database, checks server state, saves
 * user and metadata, then checks user type and license. A ConnectionFailedException or any other
 * non-API exception falls back to CheckLocalAuthenticationAsync. IsTempDbOpened records that the
 * local check opened a database, so a failed offline attempt can close it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Licenses;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Utils.Exceptions;
using BatMobile.SDK.Utils.Security;
using BatMobile.Services;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Users;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Utils;
using PCLStorage;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Authentication
{
    public class AuthenticationHelperBase
    {
        public AuthenticationHelperBase(IAuthenticationLauncher authComplete)
        {
            _authLauncher = authComplete;
        }

        /// <summary>
        /// Item1 is true only when the stored user has this exact name, its decrypted local
        /// password equals pwd, the local license passes, and the user is a subcontractor or has
        /// AccessBSMobile; Item2 holds the user read even when Item1 is false.
        /// </summary>
        protected async Task<Tuple<bool, UserBase>> CheckLocalAuthenticationAsync(string usn, string pwd)
        {
            // An empty name or missing user directory returns before any database is opened,
            // leaving IsTempDbOpened unchanged.
            if (String.IsNullOrEmpty(usn) ||
                await IOHelper.CheckFolderExists(PathFactoryBase.GetUserDirectory(usn)).NoSync() == false)
            {
                return new Tuple<bool, UserBase>(false, null);
            }

            UserBase user;
            // If the user's database file exists it is opened and the user read from it, setting
            // IsTempDbOpened; otherwise a serialized copy under the users directory is read.
            if (await IOHelper.CheckFileExists(Path.Combine(PathFactoryBase.GetUserDirectory(usn), DatabaseManager.DatabaseName)).NoSync())
            {
                await DatabaseManager.Init(usn);
                IsTempDbOpened = true;
                user = await UsersAccessor.GetCurrentUserAsync().NoSync();
            }
            else
            {
                user = await LazySerialization.GetAsync<UserBase>(usn, () => PathFactoryBase.GetUsersDirectory(usn)).NoSync();
            }
            // The license is checked before the null test below, so it receives whatever user was
            // read.
            bool licenseVerified = await DependencyService.Get<ILicensesManager>().CheckLocalLicenseAsync(user).NoSync();

            return new Tuple<bool, UserBase>(
                user != null
                && user.Username == usn
                && user.LocalPwd.Decrypt() == pwd
                && licenseVerified
                && (user.IsSubcontractor() || user.AccessBSMobile), user);
        }

        public async Task LaunchUserAsync(Session session)
        {
            await _authLauncher.Launch(session);
        }

        /// <summary>
        /// Starts a session without contacting the server; only the branch without a database file
        /// calls Init, then saves the serialized user into the new database.
        /// </summary>
        public async Task LaunchLocalUserAsync(string usn)
        {
            UserBase user;
            if (await IOHelper.CheckFileExists(Path.Combine(PathFactoryBase.GetUserDirectory(usn), DatabaseManager.DatabaseName)))
            {//db found
                user = await UsersAccessor.GetCurrentUserAsync();
            }
            else
            {//no db found
                await DatabaseManager.Init(usn);
                user = await LazySerialization.GetAsync<UserBase>(usn, () => PathFactoryBase.GetUsersDirectory(usn));
                await user.SaveForImport();
            }
            await LaunchUserAsync(new Session(user, user.LocalPwd, false));
        }

        public async Task<Tuple<AuthenticationResult, UserBase>> TryToConnectAsync(string usn, string pwd)
        {
            if (String.IsNullOrEmpty(ApplicationServices.Host))
            {
                return new Tuple<AuthenticationResult, UserBase>(AuthenticationResult.NoConnectionNoLocalUser, null);
            }
            UserBase user = null;
            // Credentials are set before any request, with base address host + "/" +
            // DefaultWebServiceName + "/", e.g. host h and name ws give h/ws/.
            ResourceBringerService.Instance.InitServicesCredentials(usn, pwd, ApplicationServices.Host + "/" + ServerSettings.DefaultWebServiceName + "/");

            try
            {
                // Missing internet access is thrown as ConnectionFailedException so it takes the
                // same offline path as a failed request.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    user = await WebServicesClient.Get<UserBase>(WSConsts.CURRENT_USER, null, new BasicAuthClientConfig(usn, pwd, ApplicationServices.Host, ServerSettings.DefaultWebServiceName)).NoSync();
                    // Opening the fetched user's database first lets IsTrackingAllowed be copied
                    // from the stored user, or null if none exists, instead of the server's value.
                    await DatabaseManager.Init(user.Username);
                    // This encrypted copy of the typed password is what the offline check later
                    // decrypts and compares.
                    user.LocalPwd = EncryptedString.GetReadOnlyEncryptedString(pwd);
                    user.IsTrackingAllowed = (await UsersAccessor.GetCurrentUserAsync())?.IsTrackingAllowed;

                    // Asked with the user's first database or null; Off returns before anything is
                    // saved.
                    if (ServerStateStatus.Off == (await ServerStateService.Instance.GetServerStateAsync(user.Username, user.LocalPwd.Decrypt(), user.Databases.FirstOrDefault())).Status)
                    {
                        return new Tuple<AuthenticationResult, UserBase>(AuthenticationResult.ServerStateOffError, user);
                    }
                    // The user is stored even if the type or license checks below reject it.
                    await user.SaveForImport().NoSync();

                    var serverMetadata = await WebServicesClient.Get<ServerMetadata>("/meta", null, new DefaultNoAuthClientConfig()).NoSync();
                    if (serverMetadata != null)
                    {
                        await serverMetadata.SaveForImport().NoSync();
                        ApplicationServices.ServerMetadata = serverMetadata;
                    }

                    if (user.Is(ApplicationStatus.ClientFinal))
                    {
                        return new Tuple<AuthenticationResult, UserBase>(AuthenticationResult.UnauthorizedUserType, user);
                    }

                    // Any user who is neither a subcontractor nor has AccessBSMobile, or whose
                    // license fails, yields NoLicence.
                    bool licenseVerified = false;
                    bool isAuthenticated = user.IsSubcontractor() || user.AccessBSMobile;
                    if (isAuthenticated)
                    {
                        licenseVerified = await DependencyService.Get<ILicensesManager>().CheckLicenseAsync(user).NoSync();
                    }

                    return isAuthenticated && licenseVerified ? new Tuple<AuthenticationResult, UserBase>(AuthenticationResult.Success, user) : new Tuple<AuthenticationResult, UserBase>(AuthenticationResult.NoLicence, user);
                }
                else
                {
                    throw new ConnectionFailedException();
                }
            }
            catch (ConnectionFailedException nce)
            {
                // The local check decides: LocalSuccess or NoConnectionNoLocalUser, each OR'd with
                // SSLTrustFailure when set, e.g. trust failure plus valid local user gives
                // LocalSuccess | SSLTrustFailure.
                var resLocal = await CheckLocalAuthenticationAsync(usn, pwd).NoSync();
                if (resLocal.Item1)
                {
                    ApplicationServices.ServerMetadata = await LazySerialization.GetAsync<ServerMetadata>(ServerMetadata.ServerMetadataId);
                    AuthenticationResult aauthenticationResult = AuthenticationResult.LocalSuccess;
                    if (nce.IsSSLTrustFailure)
                    {
                        aauthenticationResult |= AuthenticationResult.SSLTrustFailure;
                    }
                    return new Tuple<AuthenticationResult, UserBase>(aauthenticationResult, resLocal.Item2);
                }
                else
                {
                    // A database opened only by the failed local check is closed and the flag
                    // reset.
                    if (IsTempDbOpened)
                    {
                        await (await DatabaseManager.Instance).CloseDatabaseAsync().NoSync();
                        IsTempDbOpened = false;
                    }

                    AuthenticationResult authenticationResult = AuthenticationResult.NoConnectionNoLocalUser;
                    if (nce.IsSSLTrustFailure)
                    {
                        authenticationResult |= AuthenticationResult.SSLTrustFailure;
                    }
                    return new Tuple<AuthenticationResult, UserBase>(authenticationResult, resLocal.Item2);
                }
            }
            catch (ApiException)
            {
                // Reported as Fail with no local fallback; user is non-null only if already
                // fetched.
                return new Tuple<AuthenticationResult, UserBase>(AuthenticationResult.Fail, user);
            }
            catch (Exception e)
            {
                // Also falls back to local login; if that fails, network exceptions map to
                // NoConnectionNoLocalUser and others to UnknownError, with no SSL flag.
                var resLocal = await CheckLocalAuthenticationAsync(usn, pwd).NoSync();
                if (resLocal.Item1)
                {
                    ApplicationServices.ServerMetadata = await LazySerialization.GetAsync<ServerMetadata>(ServerMetadata.ServerMetadataId);
                    return new Tuple<AuthenticationResult, UserBase>(AuthenticationResult.LocalSuccess, resLocal.Item2);
                }
                return e.IsNetWorkException() ? new Tuple<AuthenticationResult, UserBase>(AuthenticationResult.NoConnectionNoLocalUser, user) : new Tuple<AuthenticationResult, UserBase>(AuthenticationResult.UnknownError, user);
            }
        }

        public void SaveSettings(string host)
        {
            ApplicationServices.Host = host;
        }

        public string GetOrientedBackground(double width, double height)
        {
            return _authLauncher.GetOrientedBackground(width, height);
        }

        private IAuthenticationLauncher _authLauncher;
        /// <summary>
        /// Set when the local check opens a user database; cleared only in the connection-failure
        /// branch.
        /// </summary>
        private bool IsTempDbOpened;
    }
}
