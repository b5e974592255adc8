/*
 * Signs a user in against the server, or falls back to a local session when automatic sign-in
 * allows it, and passes the resulting session to an injected launcher. An automatic connection
 * first tries the online path with the saved space. If IsEligibleToLocalAuth accepts that result,
 * the saved user's database for that space is opened, and its current user must match the saved
 * user id. Both paths share the global connection settings, the server metadata and the OAuth2
 * token store. The token store is filled last with whatever tokens the final result carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Licenses;
using BatMobile.Licenses.Device;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Users;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Users;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Utils.Exceptions;
using BatMobile.Services;
using BatMobile.Utils;
using PCLStorage;
using SolbeRia.PCL.SDK.Authentication;
using SolbeRia.PCL.SDK.Authentication.Model;
using SolbeRia.PCL.SDK.Authentication.Exceptions;
using SolbeRia.PCL.SDK.Utils;

namespace BatMobile.Skeleton.Authentication
{
   public class AuthenticationHelper
   {
      /// <summary>
      /// Receives the sessions built here; only LaunchUserAsync uses it.
      /// </summary>
      private readonly IAuthenticationLauncher _authLauncher;
      public AuthenticationHelper(IAuthenticationLauncher authComplete)
      {
         _authLauncher = authComplete;
      }
      #region Connection

      /// <summary>
      /// Shared by manual and automatic connection. isAuto passes the saved space to the online
      /// attempt and enables the local fallback.
      /// </summary>
      private async Task<AuthenticationInfos> TryToConnectAsync(string username = null, string password = null, bool isAuto = false)
      {
         AuthenticationInfos result = await TryAuthenticateAsync(username, password, isAuto ? ApplicationServices.UserConnection.Space : null);
         // Only the automatic path may fall back to local data, and only when
         // IsEligibleToLocalAuth accepts the online outcome.
         if (isAuto && result.AuthenticationResult.IsEligibleToLocalAuth())
         {
            var (success, target) = await CheckLocalAuthenticationAsync();
            if (success)
            {
               // Metadata is read back from local storage here, since the online attempt may not
               // have fetched it.
               ApplicationServices.ServerMetadata = await LazySerialization.GetAsync<ServerMetadata>(ServerMetadata.ServerMetadataId);

               AuthenticationResult resultTemp = AuthenticationResult.LocalSuccess;
               // An SSL trust failure from the online attempt is kept as a flag on the local
               // success, so the caller still sees it.
               if (result.AuthenticationResult.HasFlag(AuthenticationResult.SSLTrustFailure))
                  resultTemp |= AuthenticationResult.SSLTrustFailure;

               // A local result has no access token; it carries only the decrypted saved refresh
               // token.
               result = new AuthenticationInfos(resultTemp, target, ApplicationServices.UserConnection.Space, ApplicationServices.UserConnection.RefreshToken?.Decrypt());
            }
         }
         // Ensures callers never see null metadata, for example after a failed sign-in that never
         // reached the metadata fetch.
         if (ApplicationServices.ServerMetadata == null)
            ApplicationServices.ServerMetadata = new DefaultServerMetadata();
         // Overwrites the shared tokens even on failure, when both are null.
         OAuth2Service.Instance.Tokens.AccessToken = result.AccessToken;
         OAuth2Service.Instance.Tokens.RefreshToken = result.RefreshToken;

         return result;
      }

      /// <summary>
      /// Succeeds only when the saved space, refresh token and user id are all set, the user's
      /// database file exists, and that database's current user has the saved id.
      /// </summary>
      protected async Task<(bool success, UserDto user)> CheckLocalAuthenticationAsync()
      {
         if (ApplicationServices.UserConnection.Space == null || ApplicationServices.UserConnection.RefreshToken == null ||
             String.IsNullOrEmpty(ApplicationServices.UserConnection.UserId))
         {
            return (false, null);
         }

         UserDto target = null;
         var userId = ApplicationServices.UserConnection.UserId;
         string spaceId = ApplicationServices.UserConnection.Space?.SourceId;
         var databaseExists = await IOHelper.CheckFileExists(UserSpaceDatabaseManager.GetDatabaseDefaultPath(userId, spaceId)).NoSync();

         if (databaseExists)
         {
            await UserSpaceDatabaseManager.InitDatabaseAsync(userId, spaceId);
            target = await UsersAccessor.GetCurrentUserAsync().NoSync();
         }
         var success = target?.Id == userId;
         // A database opened for the check is closed again when its user does not match, so the
         // wrong user's data is not left open.
         if (!success & databaseExists)
         {
            await UserSpaceDatabaseManager.Instance.CloseDatabaseAsync();
         }
         return (success, target);
      }

      /// <summary>
      /// A non-empty password takes precedence. Otherwise the saved refresh token is decrypted and
      /// exchanged. Null means no credential is available, which TryAuthenticateAsync reports as
      /// Fail.
      /// </summary>
      protected async Task<Tokens> TrySignInAsync(string username, string password)
      {
         if (!string.IsNullOrEmpty(password))
         {
            return await OAuth2Service.Instance.SignInAsync(username, password).NoSync();
         }
         if (ApplicationServices.UserConnection.RefreshToken != null)
         {
            var refreshToken = ApplicationServices.UserConnection.RefreshToken.Decrypt();
            return await OAuth2Service.Instance.SignInWithRefreshAsync(refreshToken).NoSync();
         }
         return null;
      }

      public async Task LaunchUserAsync(Session session)
      {
         await _authLauncher.Launch(session);
      }

      public async Task LaunchLocalUserAsync(SpaceDto space)
      {
         // Reads the current user through the same accessor that CheckLocalAuthenticationAsync
         // uses after opening the user database.
         UserDto target = await UsersAccessor.GetCurrentUserAsync();

         await LaunchUserAsync(await Session.GetNewSessionAsync(target, space));
      }

      /// <summary>
      /// Signs in (password, else the stored refresh token), then, as the demo and the server diagnostic do with
      /// the same services: server metadata, current user, a licence seat for this device, and the space.
      /// </summary>
      public async Task<AuthenticationInfos> TryAuthenticateAsync(string username = null, string password = null, SpaceDto space = null)
      {
         // OAuth2 endpoints are set again from fresh server settings on every attempt.
         ServerSettings serverSettings = new ServerSettings();
         OAuth2Service.Instance.Init(serverSettings.DefaultHostApi, serverSettings.DefaultWebServiceName,
                                     WSConsts.OAUTH2_LOGIN, WSConsts.OAUTH2_REFRESH, WSConsts.OAUTH2_EXCHANGE);
         // Set before the sign-in, as OAuth2's server is: an offline sign-in downloads and refreshes through them later.
         ResourceBringerService.Instance.InitServicesCredentials(new DefaultOAuth2ClientConfig(), serverSettings.DefaultHostApi + "/" + serverSettings.DefaultWebServiceName + "/");
         UserDto user = null;

         try
         {
            Tokens tokens = await TrySignInAsync(username, password).NoSync();
            if (tokens == null)
               return new AuthenticationInfos(AuthenticationResult.Fail, null);

            // Fetched without authentication and stored globally before any user check, so it
            // stays set even if a later step fails.
            ApplicationServices.ServerMetadata = await new ServerMetaService(new DefaultNoAuthClientConfig()).GetServerMetaAsync().NoSync();

            user = await new CurrentUserService().GetCurrentUserAsync().NoSync();
            if (user.IsClientFinal())
               return new AuthenticationInfos(AuthenticationResult.UnauthorizedUserType, user);

            // A null slot means the request itself failed. A slot that is not authorized means no
            // seat is free for this device.
            RequestSlotResultDto slot = await RequestSlotHelper.RequestSlotAsync(user.UserKey).NoSync();
            if (slot == null)
               return new AuthenticationInfos(AuthenticationResult.SlotRequestError, user);
            if (!slot.IsAuthorized)
               return new AuthenticationInfos(AuthenticationResult.NoSlotAvailableForDevice, user);

            SpaceSelectionResult spaceSelection = await SpaceManager.SelectSpaceAsync(user, space).NoSync();
            // Any state other than Selected ends as Cancel.
            if (spaceSelection.State != SpaceSelectionState.Selected)
               return new AuthenticationInfos(AuthenticationResult.Cancel, user);

            // Kept in the user's database of this space, where an offline sign-in reads them back.
            await UserSpaceDatabaseManager.InitDatabaseAsync(user.Id, spaceSelection.Space.SourceId).NoSync();
            await user.SaveForImport().NoSync();
            await ApplicationServices.ServerMetadata.SaveForImport().NoSync();

            // The only return that carries tokens.
            return new AuthenticationInfos(AuthenticationResult.Success, user, spaceSelection.Space, tokens.RefreshToken, tokens.AccessToken);
         }
         catch (AuthException)
         {
            return new AuthenticationInfos(AuthenticationResult.Fail, null);
         }
         catch (ApiException apiException) when (apiException.StatusCode == HttpStatusCode.Unauthorized)
         {
            return new AuthenticationInfos(AuthenticationResult.Fail, user);
         }
         catch (Exception e) when (e.IsNetWorkException())
         {
            return new AuthenticationInfos(AuthenticationResult.NoConnectionNoLocalUser, user);
         }
      }

      public async Task<AuthenticationInfos> TryConnectionAsync(string username, string password)
      {
         return await TryToConnectAsync(username, password);
      }

      /// <summary>
      /// Passes no credentials, so the online attempt relies on the saved refresh token.
      /// </summary>
      public async Task<AuthenticationInfos> TryAutoConnectionAsync()
      {
         return await TryToConnectAsync(isAuto: true);
      }

      #endregion Connection
   }
}
