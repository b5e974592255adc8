/*
 * Issues authenticated GET requests to the OAuth2 service and turns the JSON reply into a typed
 * object. Get builds the address with BuildUrl from the shared OAuth2Service host and root path.
 * It sends the request through one static HttpClient and hands the body to StreamUtils, which
 * either deserializes it or reads it as error text.
 */
using SolbeRia.PCL.SDK.Authentication.Exceptions;
using SolbeRia.PCL.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace SolbeRia.PCL.SDK.Authentication
{
    internal class OAuth2Client
    {
        /// <summary>
        /// Shared by all calls, so per-request settings such as the Authorization header go on each
        /// HttpRequestMessage; changing this client would affect every caller.
        /// </summary>
        protected static readonly HttpClient _client = new HttpClient();

        protected static string BuildUrl(string service, List<KeyValuePair<string, string>> queryParameters = null)
        {
            var url = new UriBuilder(OAuth2Service.Instance.Host);

            // Combines root path with service
            url.Path = UrlBuilder.Combine(OAuth2Service.Instance.RootPath, service);

            if (queryParameters != null && queryParameters.Any())
            {
                // Add query string to url
                var query = HttpUtility.ParseQueryString(url.Query);
                // Indexer assignment replaces existing keys, so for a duplicate key the last pair
                // wins: a=1 then a=2 yields a=2.
                foreach (var itm in queryParameters)
                    query[itm.Key] = itm.Value;
                url.Query = query.ToString();
            }

            return url.ToString();
        }

        public static async Task<T> Get<T>(string service, AuthenticationHeaderValue authenticationHeader, List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = BuildUrl(service, queryParameters);

            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                request.Headers.Authorization = authenticationHeader;

                // ResponseHeadersRead returns as soon as the headers arrive, so the body is read
                // below from the stream while the response is still undisposed.
                using (var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
                {
                    var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (response.IsSuccessStatusCode)
                        return StreamUtils.DeserializeJsonFromStream<T>(stream);
                    else
                        throw new ServerException()
                        {
                            StatusCode = response.StatusCode,
                            Content = await StreamUtils.StreamToStringAsync(stream).ConfigureAwait(continueOnCapturedContext: false),
                            Service = service
                        };
                }
            }
        }
    }
}
