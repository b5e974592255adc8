/*
 * HTTP GET downloader that returns the successful response for the cache to read from. Credentials
 * and query parameters set by InitHttpCredentials stay on the instance and are applied to each
 * later request. A non-success status becomes a RequestException. Other failures become a
 * ConnectionException, except a cancellation requested through the caller's token, which is
 * rethrown as is.
 */
using SolbeRia.PCL.ResourceBringer.Exceptions;
using System.Collections.Generic;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Linq;
using System.Collections.Specialized;

namespace SolbeRia.PCL.ResourceBringer.ResourceDownloader
{
    public class ResourceHttpDownloader : IResourceDownloader
    {
        ICredentials _credentials;
        List<KeyValuePair<string, string>> _queryParameters;
        HttpClient _httpClient = new HttpClient();
        public ResourceHttpDownloader(HttpMessageHandler handler = null)
        {
            if (handler != null)
            {
                _httpClient = new HttpClient(handler);
            }
            else
            {
                _httpClient = new HttpClient();
            }
        }

        public void InitHttpCredentials(ICredentials credentials, List<KeyValuePair<String, String>> queryParameters = null)
        {
            // A null list keeps the parameters from an earlier call, while credentials are always
            // replaced.
            _queryParameters = queryParameters ?? _queryParameters;
            _credentials = credentials;
            if (_credentials != null)
            {
                _credentials.ApplyHeaders(_httpClient.DefaultRequestHeaders);
            }
        }

        public async Task<HttpResponseMessage> DownloadResourceStream(String url, CancellationToken token, string contentType = "application/octet-stream")
        {
            
            try
            {
                if (_credentials != null)
                {
                    // Headers are reapplied before each request, as well as when credentials are
                    // set.
                    _credentials.ApplyHeaders(_httpClient.DefaultRequestHeaders);
                }
                var uriBuilder = new UriBuilder(url);
                if (_queryParameters?.Any() == true)
                {
                    // Existing query pairs are parsed, and each configured pair adds or overrides
                    // its key. For example, "x?v=1" with pairs ("v","2") and ("k","y") becomes the
                    // query "v=2&k=y", URL-encoded by the collection's ToString.
                    NameValueCollection query = HttpUtility.ParseQueryString(uriBuilder.Query);
                    foreach (var parameter in _queryParameters) 
                    {
                        // Add or update parameter value
                        query[parameter.Key] = parameter.Value;
                    }

                    uriBuilder.Query = query.ToString();
                }
                HttpResponseMessage httpReponse = await _httpClient.GetAsync(uriBuilder.ToString(), token).ConfigureAwait(false);

                if (httpReponse == null)
                {
                    throw new ConnectionException("Http response is null", false);
                }
                if (!httpReponse.IsSuccessStatusCode)
                {
                    throw new RequestException(httpReponse.StatusCode, httpReponse.ReasonPhrase);
                }

                return httpReponse;
            }
            catch (Exception e) when (!(e is RequestException) && !(e is ConnectionException))
            {
                if (e is OperationCanceledException)
                {
                    // Only a cancellation coming from the caller's token stays a cancellation. Any
                    // other OperationCanceledException, such as the TaskCanceledException
                    // HttpClient throws on timeout, is reported as a ConnectionException with
                    // true.
                    if (token.IsCancellationRequested)
                    {
                        throw e;
                    }
                    else
                    {
                        throw new ConnectionException(e.Message, true);
                    }
                }
                throw new ConnectionException(e.Message, false);
            }
        }
    }
}
