using BatMobile.Services;
using BatMobile.CouchDB.Exceptions;
using System;
using System.Threading.Tasks;
using System.Net;

namespace BatMobile.Skeleton.Authentication
{
    /*
     * Static helper class to handle 401 errors with OAuth2 errors of expired access tokens.
     * Simply wrap your call with TryGetAsync and the tokens are updated on a 401 error before retrying.
     */
    public static class AuthenticationTokenRefresher
    {
        /// <summary>
        /// Runs serviceTaskFunc again after a token update, so it must start a new call each time.
        /// It retries only once: a second 401 and any other exception reach the caller.
        /// </summary>
        public static async Task<T> TryGetAsync<T>(Func<Task<T>> serviceTaskFunc)
        {
            try
            {
                return await serviceTaskFunc();
            }
            catch (ApiException ae) when (ae.StatusCode == HttpStatusCode.Unauthorized) // 401
            {
                await OAuth2Helper.UpdateTokens();
                return await serviceTaskFunc();
            }
        }

        /// <summary>
        /// Explicit function to refresh the tokens.
        /// </summary>
        public static async Task<HandleWebServiceStatus> ExplicitRefreshAsync()
        {
            // Returns the status from HandleWebServiceAsync instead of the refreshed tokens.
            HandleWebServiceResult result = await WebServicesService.HandleWebServiceAsync(OAuth2Helper.UpdateTokens(true));
            return result.Status;
        }
    }
}
