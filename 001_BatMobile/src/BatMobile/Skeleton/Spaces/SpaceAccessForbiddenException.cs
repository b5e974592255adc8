/*
 * Wraps a service call so that a 403 response reporting a forbidden database becomes a
 * SpaceAccessForbiddenException. Unless OnlyThrowsException is set, the current space session is
 * also logged out on the UI thread. Every other ApiException goes back to the caller.
 */
using System;
using System.Threading.Tasks;
using BatMobile.CouchDB.Exceptions;
using BatMobile.SkeletonImpl.Authentication;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Spaces
{
    public static class SpaceAccessForbiddenChecker
    {
        /// <summary>
        /// Shared, mutable switch for the whole app. When true, the forbidden case only throws and
        /// skips the logout.
        /// </summary>
        public static bool OnlyThrowsException = false;

        public static async Task<T> CheckServiceSpaceAccessForbiddenAsync<T>(Func<Task<T>> serviceTaskFunc)
        {
            try
            {
                return await serviceTaskFunc();
            }
            catch (ApiException apiException)
            {
                // All three conditions must hold: status 403, a readable error body, and the
                // DatabaseAccessForbidden code. Any other 403 falls through to the rethrow below.
                if ((int)apiException.StatusCode == 403 && apiException.GetApiErrorDto() is { } apiError && apiError.IsKnownError(ApiKnownError.DatabaseAccessForbidden))
                {
                    if (!OnlyThrowsException)
                    {
                        // The logout is queued and not awaited, so the exception below reaches the
                        // caller before the logout has run.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await SessionManager.LogoutFromUnavaibleCurrentSpaceAsync();
                        });
                    }
                        
                    throw new SpaceAccessForbiddenException();
                }
            
                throw apiException;
            }
        }
    }

    public class SpaceAccessForbiddenException : Exception
    {
        public SpaceAccessForbiddenException()
        {
        }
    }
}
