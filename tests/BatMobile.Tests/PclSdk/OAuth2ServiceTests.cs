/*
 * Tests the OAuth2 client against a local HttpListener whose replies come from a per-test
 * delegate. The constructor starts the listener on a free host, runs a background loop that
 * answers each request through `_answer`, and points the shared `OAuth2Service` singleton at that
 * host. Each test sets `_answer` before calling the service, then checks the tokens returned or
 * kept and the exceptions raised. Dispose closes the listener, which ends the loop.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using SolbeRia.PCL.SDK.Authentication;
using SolbeRia.PCL.SDK.Authentication.Exceptions;
using Xunit;

namespace BatMobile.Tests.PclSdk
{
    /// <summary>
    /// The OAuth2 client against a local listener that answers as the direct-grant server does.
    /// </summary>
    public class OAuth2ServiceTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _host;

        /// <summary>Answer of the listener: status and body, from the request.</summary>
        private Func<HttpListenerRequest, (int, string)> _answer;

        public OAuth2ServiceTests()
        {
            // HttpListener prefixes must end with "/", so one is appended to the free host.
            _host = AppTestHost.FreeHost() + "/";
            _listener.Prefixes.Add(_host);
            _listener.Start();
            // Runs in the background until the listener is closed; each request is answered with
            // whatever `_answer` holds when that request arrives.
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    var (status, body) = _answer(context.Request);
                    context.Response.StatusCode = status;
                    var bytes = Encoding.UTF8.GetBytes(body);
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            // The cases at the test's switch show the service joins host, "webservices" and each
            // relative path, e.g. "/webservices/authentication/direct-grant/auth".
            OAuth2Service.Instance.Init(_host, "webservices", "authentication/direct-grant/auth",
                "authentication/direct-grant/refresh", "authentication/direct-grant/exchange", null);
        }

        public void Dispose() => _listener.Close();

        [Fact]
        public async Task SignsInRefreshesAndExchangesTokens()
        {
            // Each endpoint answers only the exact expected header (Basic "bob:secret" in Base64,
            // Bearer r1 or Bearer a2 with audience app-web); anything else falls through to a 401.
            _answer = request =>
            {
                string auth = request.Headers["Authorization"];
                switch (request.Url.AbsolutePath)
                {
                    case "/webservices/authentication/direct-grant/auth" when auth == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("bob:secret")):
                        return (200, "{\"access_token\":\"a1\",\"refresh_token\":\"r1\"}");
                    case "/webservices/authentication/direct-grant/refresh" when auth == "Bearer r1":
                        return (200, "{\"access_token\":\"a2\",\"refresh_token\":\"r2\"}");
                    case "/webservices/authentication/direct-grant/exchange" when auth == "Bearer a2" && request.QueryString["audience"] == "app-web":
                        return (200, "{\"access_token\":\"w1\",\"refresh_token\":\"wr1\"}");
                }
                return (401, "{\"error\":\"invalid_grant\"}");
            };

            var tokens = await OAuth2Service.Instance.SignInAsync("bob", "secret");
            Assert.Equal(("a1", "r1"), (tokens.AccessToken, tokens.RefreshToken));

            // With no argument, the refresh sends the refresh token stored by the sign-in, so the
            // listener must see "Bearer r1".
            await OAuth2Service.Instance.SignInWithRefreshAsync();
            Assert.Equal(("a2", "r2"), (OAuth2Service.Instance.Tokens.AccessToken, OAuth2Service.Instance.Tokens.RefreshToken));

            var exchanged = await OAuth2Service.Instance.ExchangeTokens("app-web");
            Assert.Equal("wr1", exchanged.RefreshToken);
            Assert.Equal("a2", OAuth2Service.Instance.Tokens.AccessToken);
        }

        [Fact]
        public async Task RefusedOrEmptyRepliesThrowAndKeepTokens()
        {
            // Set first so the final assert can show that none of the three failures overwrote the
            // stored tokens.
            OAuth2Service.Instance.Tokens.AccessToken = "kept";

            _answer = _ => (401, "{\"error\":\"invalid_grant\",\"error_description\":\"Bad credentials\"}");
            var refused = await Assert.ThrowsAsync<AuthException>(() => OAuth2Service.Instance.SignInAsync("bob", "wrong"));
            Assert.Equal((HttpStatusCode.Unauthorized, "invalid_grant", "Bad credentials"), (refused.StatusCode, refused.Error, refused.Description));

            // A 200 reply with no token fields still fails, with the NO_TOKEN error.
            _answer = _ => (200, "{}");
            var empty = await Assert.ThrowsAsync<AuthException>(() => OAuth2Service.Instance.SignInAsync("bob", "secret"));
            Assert.Equal(AuthException.NO_TOKEN_EXCEPTION, empty.Error);

            // Only a 400 is read as an OAuth2 reply on refresh; other failures stay server errors.
            _answer = _ => (500, "down");
            var server = await Assert.ThrowsAsync<ServerException>(() => OAuth2Service.Instance.SignInWithRefreshAsync("r1"));
            Assert.Equal((HttpStatusCode.InternalServerError, "down"), (server.StatusCode, server.Content));

            Assert.Equal("kept", OAuth2Service.Instance.Tokens.AccessToken);
        }
    }
}
