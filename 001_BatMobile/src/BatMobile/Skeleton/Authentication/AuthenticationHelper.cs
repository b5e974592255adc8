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
      private readonly IAuthenticationLauncher _authLauncher;
      public AuthenticationHelper(IAuthenticationLauncher authComplete)
      {
         _authLauncher = authComplete;
      }
      #region Connection

      private async Task<AuthenticationInfos> TryToConnectAsync(string username = null, string password = null, bool isAuto = false)
      {
         AuthenticationInfos result = await TryAuthenticateAsync(username, password, isAuto ? ApplicationServices.UserConnection.Space : null);
         if (isAuto && result.AuthenticationResult.IsEligibleToLocalAuth())
         {
            var (success, target) = await CheckLocalAuthenticationAsync();
            if (success)
            {
               ApplicationServices.ServerMetadata = await LazySerialization.GetAsync<ServerMetadata>(ServerMetadata.ServerMetadataId);

               AuthenticationResult resultTemp = AuthenticationResult.LocalSuccess;
               if (result.AuthenticationResult.HasFlag(AuthenticationResult.SSLTrustFailure))
                  resultTemp |= AuthenticationResult.SSLTrustFailure;

               result = new AuthenticationInfos(resultTemp, target, ApplicationServices.UserConnection.Space, ApplicationServices.UserConnection.RefreshToken?.Decrypt());
            }
         }
         if (ApplicationServices.ServerMetadata == null)
            ApplicationServices.ServerMetadata = new DefaultServerMetadata();
         OAuth2Service.Instance.Tokens.AccessToken = result.AccessToken;
         OAuth2Service.Instance.Tokens.RefreshToken = result.RefreshToken;

         return result;
      }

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
         if (!success & databaseExists)
         {
            await UserSpaceDatabaseManager.Instance.CloseDatabaseAsync();
         }
         return (success, target);
      }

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
         UserDto target = await UsersAccessor.GetCurrentUserAsync();

         await LaunchUserAsync(await Session.GetNewSessionAsync(target, space));
      }

      public async Task<AuthenticationInfos> TryAuthenticateAsync(string username = null, string password = null, SpaceDto space = null)
      {
         Tokens tokens = await TrySignInAsync(username, password).NoSync();
         UserDto user = null;

         try
         {
            user = await OAuth2Service.Instance.GetUserFromIdTokenAsync(tokens).NoSync();
            ApplicationServices.ServerMetadata = await ServerMetaService.Instance.GetServerMetadataAsync().NoSync();

            var lstLicenses = await LicensesService.Instance.RequestSlotAsync(space?.SourceId).NoSync();
            IEnumerable<SpaceDto> spaces = await OAuth2Service.Instance.GetWorkSpacesAsync().NoSync();
            var startingSlotResult = LicensesService.Instance.ChooseStartingSpace(spaces, lstLicenses);
            var localSlotResult = RequestSlotResultDto.Build(lstLicenses.ToList());

            SpaceSelectionResult spaceSelection = SpaceSelectionResult.Build(spaces, localSlotResult);
            if (!SpaceService.CheckForValidSpace(spaceSelection))
               throw new ApiException(ErrorEnum.NO_SPACES_AVAILABLE) { ApiError = new ApiErrorDto { ErrorDescription = ErrorDescriptionEnum.NO_API_AVAILABLE.ToEnumString() }, StatusCode = HttpStatusCode.PreconditionFailed };

            if (startingSlotResult != RequestSlotResultDto.Empty && startingSlotResult.Result == RequestSlotStateEnum.Replaced)
            {
               LicenseReplacementInfo replaced = startingSlotResult.ReplacedLicenses.FirstOrDefault();

               SpaceDto replacedSpace = SpaceService.GetSpace(spaces, replaced?.Organization.OrganizationAlias,
                                                         replaced?.Database.DatabaseName) ?? space;
               if (replacedSpace != null && replacedSpace.Id != space?.Id &&
                   !CouchDbClient.Instance.Connection.Credentials.UserName.XEquals(username))
               {
                  String warningMsg = string.Format("{0}/{1}", replaced.Organization.OrganizationAlias,
                      replaced.Database.DatabaseName);
                  throw new PopupException(Strings.PopupSeatReplaced.BindVars(warningMsg)).AddInfo("warningMsg", warningMsg);
               }
               space = replacedSpace;
            }
            if (space == null)
            {
               if (spaceSelection.UniqueSpace != null)
                  space = spaceSelection.UniqueSpace;
               else if (space == null)
                  throw new PopupException(Strings.PopupUnknownSpaceError);
            }

            var spaceTemp = spaceSelection.Spaces.FirstOrDefault(s => s.Id.XEquals(space.Id));
            space.BusinessName = spaceTemp?.BusinessName;
            space.Database.ReplicationAddress = spaceTemp?.Database?.ReplicationAddress;
            switch (spaceSelection.AuthenticationResult)
            {
               case AuthenticationResult.SuccessRegister:
               case AuthenticationResult.Success:
               case AuthenticationResult.SSLTrustFailure:
                  if (CouchDbClient.Instance.Connection.Credentials.UserName == username)
                  {
                     ServerSettings serverSettings = ServerSettings.GetServerSettings(ApplicationServices.ServerMetadata.ServerAddress);
                     OAuth2ClientConfig authClientConfig = serverSettings.OAuth2ClientConfig;
                     var connInfo = new ConnectionInformation
                     {
                        Database = space?.Database?.DatabaseName,
                        Organization = space?.Organization?.OrganizationAlias,
                        Username = username,
                        Password = password,
                        Space = space
                     };
                     OAuth2UserInfo o2ui = await OAuth2Service.Instance.GetUserInfosAsync().NoSync();
                     connInfo.FamilyName = o2ui.FamilyName ?? ((DefaultOAuth2ClientConfig)authClientConfig).LastName;
                     connInfo.GivenName = o2ui.GivenName ?? ((DefaultOAuth2ClientConfig)authClientConfig).FirstName;
                     using (CouchDbClient tempCouchDbClient = CouchDbClient.GetDetachedInstance(connInfo))
                     {
                        await tempCouchDbClient.EnsureFullCommitAsync().NoSync();
                        IEnumerable<KeyValuePair<String, String>> result =
                           (await ServerMetaService.Instance.DistantRolesAsync()).ToArray();
                        if (result.All(p => p.Key != space.Id))
                        {
                           RolesServices.Instance.DeleteAllRoles(ApplicationServices.Database.GetAllRoles(), SessionDto.Instance.CurrentSpaceId);
                           return new AuthenticationInfos(AuthenticationResult.GetRoleOffline, user, space,
                              tokens.RefreshToken);
                        }
                        ApplicationServices.Database.ClearAndAddRoles(result);
                     }
                  }
                  else
                  {
                     SerializedServerState distantServerState = await ServerMetaService.Instance.DistantServerStateAsync().NoSync();
                     AuthenticationResult authenticationResult = MigrationService.GetMigrationState(distantServerState);
                     switch (authenticationResult)
                     {
                        case AuthenticationResult.Success:
                            IEnumerable<KeyValuePair<String, String>> result =
                              (await ServerMetaService.Instance.DistantRolesAsync()).ToArray();
                           if (result.All(p => p.Key != space.Id))
                           {
                              RolesServices.Instance.DeleteAllRoles(ApplicationServices.Database.GetAllRoles(), SessionDto.Instance.CurrentSpaceId);
                              return new AuthenticationInfos(AuthenticationResult.GetRoleOffline, user, space,
                                 tokens.RefreshToken);
                           }
                           RolesServices.Instance.DeleteAllRoles(ApplicationServices.Database.GetAllRoles(), SessionDto.Instance.CurrentSpaceId);
                           ApplicationServices.Database.ClearAndAddRoles(result);   
                           break;
                        default:
                           return new AuthenticationInfos(authenticationResult, user);
                     }
                     return new AuthenticationInfos(spaceSelection.AuthenticationResult, user, space,
                        tokens.RefreshToken);
                  }
                  break;
            }

            return new AuthenticationInfos(spaceSelection.AuthenticationResult, user, space, tokens.RefreshToken);
         }
         catch (AuthException xex)
         {
            return new AuthenticationInfos(xex.AuthenticationResult, null);
         }
         catch (ApiException apiException)
         {
            if (apiException.ErrorCode == ErrorEnum.UNAUTHORIZED)
            {
                return new AuthenticationInfos(AuthenticationResult.FailInvalidCredentials, null);
            }
            switch (apiException.ApiError.ErrorDescription)
            {
               case ErrorDescriptionEnum.NO_LICENSE_AVAILABLE:
               case ErrorDescriptionEnum.NO_API_AVAILABLE:
                  String authMsg = Strings.PopupNoSeats.BindVars(string.Concat("\n", 
                      CouchDbClient.Instance.Connection.Credentials.UserName));
                  throw new PopupException(authMsg).AddInfo("authMsg", authMsg);
               default:
                  throw;
            }
         }
         catch (ServerException sex) when (sex.StatusCode == HttpStatusCode.Forbidden)
         {
            if (user != null)
            {
               return new AuthenticationInfos(AuthenticationResult.Success, user, null,
                  tokens.RefreshToken);
            }

            throw;
         }
      }

      public async Task<AuthenticationInfos> TryConnectionAsync(string username, string password)
      {
         return await TryToConnectAsync(username, password);
      }

      public async Task<AuthenticationInfos> TryAutoConnectionAsync()
      {
         return await TryToConnectAsync(isAuto: true);
      }

      #endregion Connection
   }
}
