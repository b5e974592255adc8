/*
 * Runs OAuth2 sign-in, refresh and token exchange against configured endpoint paths through one
 * shared instance. Init stores the paths and seeds Tokens with an optional refresh token, so it
 * must run before any call. Each call sends a GET through OAuth2Client with a Basic or Bearer
 * header. A ServerException with the one expected error status has its body parsed as the response
 * instead of propagating. HandleResponse then turns the response into Tokens or throws
 * AuthException; sign-in and refresh store the result, exchange only returns it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SolbeRia.PCL.SDK.Authentication.Exceptions;
using SolbeRia.PCL.SDK.Authentication.Model;
using SolbeRia.PCL.SDK.Utils;
using System.Net.Http.Headers;
using System.Net;

namespace SolbeRia.PCL.SDK.Authentication
{
    /// <summary>
    /// Implements OAuth2 call
    /// </summary>
    public class OAuth2Service
    {

        #region Instanciation
        /// <summary>
        /// Volatile so the unlocked first check in Instance sees a fully built object written by
        /// another thread.
        /// </summary>
        private static volatile OAuth2Service _instance;
        private static object _instanceLock = new object();

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static OAuth2Service Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        // Rechecked inside the lock so two threads that both passed the first
                        // check don't each create an instance.
                        if (_instance == null)
                        {
                            _instance = new OAuth2Service();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Shared current tokens, replaced by Init, SignInAsync and SignInWithRefreshAsync and read
        /// by refresh and exchange.
        /// </summary>
        public Tokens Tokens;
        public string Host;
        public string RootPath;
        public string OAuth2LoginPart;
        public string OAuth2RefreshPart;
        public string OAuth2ExchangePart;
        #endregion

        #region Tool methods
        /// <summary>
        /// An error wins over tokens: a non-empty Error throws with the response status even if an
        /// access token is present. Otherwise a non-empty access token yields Tokens, with the
        /// refresh token passed as given. With no access token, the no_tokens AuthException is
        /// thrown with StatusCode left at its default.
        /// </summary>
        protected Tokens HandleResponse(OAuth2Result result)
        {
            if (!string.IsNullOrEmpty(result.Response.Error))
            {
                throw new AuthException()
                {
                    StatusCode = result.StatusCode,
                    Error = result.Response.Error,
                    Description = result.Response.ErrorDescription
                };
            }
            if (!string.IsNullOrEmpty(result.Response.AccessToken))
            {
                return new Tokens(result.Response.AccessToken, result.Response.RefreshToken);
            }
            else
            {
                throw new AuthException()
                {
                    Error = AuthException.NO_TOKEN_EXCEPTION,
                    Description = AuthException.NO_TOKEN_EXCEPTION_MSG,
                };
            }
        }

        /// <summary>
        /// Calling this again discards the current tokens, keeping only the given refresh token.
        /// </summary>
        public void Init(string host, string rootPath, string loginPart, string refreshPart, string exchangePart,  string refreshToken = null)
        {
            Host = host;
            RootPath = rootPath;
            OAuth2LoginPart = loginPart;
            OAuth2RefreshPart = refreshPart;
            OAuth2ExchangePart = exchangePart;

            Tokens = new Tokens(refreshToken);
        }

        #endregion

        public async Task<Tokens> SignInAsync(string userName, string password, CancellationToken cancellationToken = default)
        {
            // For example, user "user" with password "pw" gives "user:pw", sent as Basic
            // dXNlcjpwdw==.
            AuthenticationHeaderValue authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));

            var result = new OAuth2Result();
            try
            {
                result.Response = await OAuth2Client.Get<OAuth2Response>(OAuth2LoginPart, authorization, null, cancellationToken).ConfigureAwait(false);
            }
            catch (ServerException e) when (e.StatusCode == HttpStatusCode.Unauthorized)
            {
                // The 401 body is parsed so HandleResponse can report its error as AuthException;
                // any other ServerException propagates unchanged.
                result.Response = StreamUtils.DeserializeJsonFromString<OAuth2Response>(e.Content);
                result.StatusCode = e.StatusCode;
            }

            // On success StatusCode stays at its default; HandleResponse only reads it when
            // throwing.
            Tokens = HandleResponse(result);
            return Tokens;
        }

        public async Task<Tokens> SignInWithRefreshAsync(string refreshToken = null, CancellationToken cancellationToken = default)
        {
            // Without an argument, Tokens must already be set by Init or an earlier sign-in.
            refreshToken = refreshToken ?? Tokens.RefreshToken;

            AuthenticationHeaderValue authorization = new AuthenticationHeaderValue("Bearer", refreshToken);
            var result = new OAuth2Result();
            try
            {
                result.Response = await OAuth2Client.Get<OAuth2Response>(OAuth2RefreshPart, authorization, null, cancellationToken).ConfigureAwait(false);
            }
            catch (ServerException e) when (e.StatusCode == HttpStatusCode.BadRequest)
            {
                // Here a 400, not a 401, is the status whose body is parsed.
                result.Response = StreamUtils.DeserializeJsonFromString<OAuth2Response>(e.Content);
                result.StatusCode = e.StatusCode;
            }

            Tokens = HandleResponse(result);
            return Tokens;
        }

        public async Task<Tokens> ExchangeTokens(string targetClient, CancellationToken cancellationToken = default)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(
                    "audience",
                    targetClient
                ),
            };

            // Uses the stored access token, so a sign-in must have succeeded first.
            AuthenticationHeaderValue authorization = new AuthenticationHeaderValue("Bearer", Tokens.AccessToken);
            var result = new OAuth2Result();
            try
            {
                result.Response = await OAuth2Client.Get<OAuth2Response>(OAuth2ExchangePart, authorization, parameters, cancellationToken).ConfigureAwait(false);
            }
            catch (ServerException e) when (e.StatusCode == HttpStatusCode.BadRequest)
            {
                result.Response = StreamUtils.DeserializeJsonFromString<OAuth2Response>(e.Content);
                result.StatusCode = e.StatusCode;
            }

            // Tokens is not replaced, so the caller's own tokens stay in use.
            return HandleResponse(result);
        }
    }

}
