/*
 * Serializes OAuth2 token refreshes behind one async lock, so callers that saw the same refresh
 * token cause only one refresh. On an auth failure it either rethrows or shows a relog prompt on
 * the main thread, logging out and throwing if access is not granted. After success, the new
 * refresh token is encrypted into the saved user connection and the access token goes to resource
 * services.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Services;
using Nito.AsyncEx;
using SolbeRia.PCL.SDK.Authentication;
using SolbeRia.PCL.SDK.Authentication.Exceptions;
using Xamarin.Essentials;

namespace BatMobile.Skeleton.Authentication
{
    class OAuth2Helper
    {
        /// <summary>
        /// Static, so every caller shares it; it guards the whole compare, refresh and propagate
        /// sequence.
        /// </summary>
        static readonly AsyncLock _mutex = new AsyncLock();

        static async Task PropagateTokensUpdateAsync()
        {
            // The refresh token is saved only when a stored one exists, but services always get
            // the new access token.
            if(ApplicationServices.UserConnection.RefreshToken != null)
            {
                ApplicationServices.UserConnection.RefreshToken.Encrypt(OAuth2Service.Instance.Tokens.RefreshToken); 
                await ApplicationServices.UserConnection.Save();
            }
            ResourceBringerService.Instance.UpdateServicesCredentials(OAuth2Service.Instance.Tokens.AccessToken); 
        }

        static async Task<bool> ReLogAsync()
        { 
            var relogViewModel = new RelogViewModel(); 
            var result = await relogViewModel.ConnectAsync();  
            return result;   
        }

        public static async Task UpdateTokens(bool showRelogPopup = true) 
        { 
            // Read before waiting on the lock; if another caller refreshed meanwhile, the tokens
            // differ and this call does nothing.
            string initialRefreshToken = OAuth2Service.Instance.Tokens.RefreshToken; 
            using (await _mutex.LockAsync())
            {  
                if (string.Equals(OAuth2Service.Instance.Tokens.RefreshToken,initialRefreshToken)) // No need to refresh old token again   
                {  
                    try 
                    { 
                        await OAuth2Service.Instance.SignInWithRefreshAsync(null, default(System.Threading.CancellationToken));  
                    }
                    catch (AuthException) 
                    {   
                        // Show relog popup only if not specified otherwise 
                        if(showRelogPopup)
                        {
                            // The prompt runs on the main thread because it involves UI.
                            bool accessGranted = await MainThread.InvokeOnMainThreadAsync(ReLogAsync); 
                          
                            if (!accessGranted)
                            {     
                                await AppViewModel.Instance.Logout(); 
                                throw new AuthException 
                                { 
                                    Error = AuthException.RECONNECTION_FAILED_EXCEPTION, 
                                    Description = AuthException.RECONNECTION_FAILED_EXCEPTION_MSG  
                                };  
                            }
                        }
                        else
                        {
                            // Rethrows the original exception with its stack trace intact.
                            throw;
                        }
                    } 
                    await PropagateTokensUpdateAsync();  
                }     
            }                
        } 
    }
}
