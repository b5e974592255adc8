/*
 * Base class for navigators that open an external page in the browser. A subclass names the
 * target, tokens are exchanged for it through OAuth2Service, and the refresh token is appended to
 * the caller's query parameters before the URL is built and opened. If the exchange fails, the
 * page still opens without the token.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using SolbeRia.PCL.SDK.Authentication;
using SolbeRia.PCL.SDK.Authentication.Model;

namespace BatMobile.ResourceNavigation.Navigators
{
    public abstract class ThirdPartyNavigatorBase
    {
        protected abstract string GetNavigationTarget();

        protected async Task<Tokens> GetTokensForNavigationAsync()
        {
            try
            {
                return await OAuth2Service.Instance.ExchangeTokens(GetNavigationTarget());
            }
            catch
            {
                return null;
            }
        }

        protected async Task NavigateToAsync(string navigationLink, params System.Collections.Generic.KeyValuePair<string, string>[] parameters)
        {
            var exchangeTokens = await GetTokensForNavigationAsync();

            // Copied into a list so the token can be appended to the fixed-size params array.
            var queryParameters = parameters.ToList();

            if(exchangeTokens != null)
            {
                queryParameters.Add(new System.Collections.Generic.KeyValuePair<string, string>("refreshToken", exchangeTokens.RefreshToken));
            }

            await BrowserServices.OpenBrowserLinkAsync(UrlBuilder.BuildUrlWithParameters(navigationLink, queryParameters.ToArray()));
        }
    }
}
