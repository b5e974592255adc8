/*
 * Immutable outcome of a sign-in attempt: the result flags plus the user, space and tokens
 * gathered so far. Fields not reached on an early failure are left null.
 */
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Spaces;

namespace BatMobile.Skeleton.Authentication
{
   public struct AuthenticationInfos
   {
      /// <summary>
      /// A flags value; it may combine LocalSuccess with SSLTrustFailure.
      /// </summary>
      public readonly AuthenticationResult AuthenticationResult;

      public readonly UserDto User;

      public readonly SpaceDto Space;

      public readonly string RefreshToken;

      public readonly string AccessToken;

      public AuthenticationInfos(AuthenticationResult authenticationResult, UserDto user, SpaceDto space = null, string refreshToken = null, string accessToken = null)
      {
         AuthenticationResult = authenticationResult;
         User = user;
         Space = space;
         RefreshToken = refreshToken;
         AccessToken = accessToken;
      }
   }
}
