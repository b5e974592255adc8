/*
 * Sends HTTP requests to the web services over one shared HttpClient and turns the responses into
 * typed results or exceptions. Each call goes through BuildUrl, which asks an IClientConfig for
 * the base URI and merges query parameters, then through CreateHttpRequest, which adds
 * Accept-Language, then through the config's ApplyHeaders. A null config falls back to
 * DefaultOAuth2ClientConfig. RequestAsync streams a successful body into a Json.NET deserializer,
 * while GetResponseAsync hands back the raw response to callers that inspect status or headers
 * themselves. Except in GetIsSuccessCodeAsync, a non-success status becomes an ApiException
 * carrying the status code and the service path.
 */
using BatMobile.CouchDB.Exceptions;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton;
using BatMobile.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.CouchDB.Connection
{
    /// <summary>
    /// Config for endpoints that need no authorization. ApplyHeaders adds nothing, so a request
    /// carries only the Accept-Language header from CreateHttpRequest. It must be passed
    /// explicitly, because a null config is replaced with the OAuth2 one.
    /// </summary>
    public class DefaultNoAuthClientConfig : ClientConfigBase
    {
        public override void ApplyHeaders(HttpRequestHeaders headers) { }
    }
    
    public class WebServicesClient
    {
        /// <summary>
        /// Static, so every request shares it. Its handler comes from the platform's
        /// IHttpMessageHandlerHelper, and the six-minute timeout applies to all calls; a
        /// cancellation token can end a request sooner.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient(DependencyService.Get<IHttpMessageHandlerHelper>().GetHandler())
        {
            Timeout = TimeSpan.FromMinutes(6)
        };
        
        /// <summary>
        /// A null stream gives null; otherwise the reader disposes the stream once the text is
        /// read.
        /// </summary>
        private static async Task<string> StreamToStringAsync( Stream stream )
        {
            string content = null;
            if ( stream != null )
            {
                using ( StreamReader sr = new StreamReader( stream ) )
                {
                    content = await sr.ReadToEndAsync().NoSync();
                }
            }
            return content;
        }

        /// <summary>
        /// Deserializes straight from the response stream with the serializer from
        /// SerializerProvider, without reading a string first. A null or unreadable stream gives
        /// default(T), such as null for a class or 0 for an int.
        /// </summary>
        private static T GetResultFromRequest<T>( Stream stream )
        {
            if ( stream == null || !stream.CanRead )
            {
                return default(T);
            }
            using ( var sr = new StreamReader( stream ) )
            using ( var reader = new JsonTextReader( sr ) )
            {
                return SerializerProvider.GetSerializer().Serializer.Deserialize<T>( reader );
            }
        }

        private static string BuildUrl( string service, IClientConfig config, List<KeyValuePair<string, string>> queryParameters = null )
        {
            UriBuilder builder = config.CreateUriBuilder( service );
            // A null or empty parameter list leaves the URI from CreateUriBuilder unchanged.
            if ( queryParameters?.Any() ?? false )
            {
                // Parses any query the config already put on the builder, so an existing key is
                // overwritten and new keys are appended. For example, a query a=1 with parameters
                // (a,2) and (b,3) becomes a=2&b=3, URL-encoded by the collection's ToString.
                NameValueCollection queryStringCollection = HttpUtility.ParseQueryString( builder.Query );
                foreach ( var param in queryParameters )
                {
                    queryStringCollection[param.Key] = param.Value;
                }
                builder.Query = queryStringCollection.ToString();
            }
            return builder.ToString();
        }

        private static async Task<HttpContent> CreateHttpContent(string filePath, String contentType)
        {
            HttpContent httpContent = null;
            // A null or empty path yields null, so PutFileAsync then posts without a body.
            if ( !string.IsNullOrEmpty( filePath ) )
            {
                // The StreamContent owns the file stream and disposes it along with itself.
                httpContent = new StreamContent( await IOHelper.OpenReadAsync( filePath ).NoSync() );
                httpContent.Headers.ContentType = new MediaTypeHeaderValue( contentType );
            }
            return httpContent;
        }

        private static HttpRequestMessage CreateHttpRequest(HttpMethod method, String requestUri)
        {
            var request = new HttpRequestMessage( method, requestUri );

            // Every request carries the current Translator.Language, set here before the config
            // adds its own headers.
            request.Headers.AcceptLanguage.Add( new StringWithQualityHeaderValue( Translator.Language ) );

            return request;
        }
        private static async Task<T> RequestAsync<T>( HttpMethod method, string service, IClientConfig config,
            HttpContent content = null, List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            config = config ?? new DefaultOAuth2ClientConfig();

            string url = BuildUrl( service, config, queryParameters );

            using ( var request = CreateHttpRequest( method, url ) )
            {
                config.ApplyHeaders( request.Headers );
                if ( content != null )
                {
                    request.Content = content;
                }

                // ResponseHeadersRead returns as soon as the headers arrive. The body is read from
                // the stream inside this using block, so deserialization must finish before the
                // response is disposed.
                using ( var response = await _client.SendAsync( request, HttpCompletionOption.ResponseHeadersRead, cancellationToken ).NoSync() )
                {
                    var stream = await response.Content.ReadAsStreamAsync().NoSync();

                    if ( response.IsSuccessStatusCode )
                    {
                        return GetResultFromRequest<T>( stream );
                    }
                    else
                    {
                        // The error body is read as text so that the ApiException holds the
                        // server's message along with the status code and service path.
                        string content1 = await StreamToStringAsync( stream ).NoSync();
                        throw new ApiException( response.StatusCode, content1, service );
                    }
                }
            }
        }

        public static async Task<T> GetAsync<T>( string service, IClientConfig config = null,
            List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            return await RequestAsync<T>( HttpMethod.Get, service, config, null, queryParameters, cancellationToken );
        }

        /// <summary>
        /// Takes a full URL rather than a service path, so neither BuildUrl nor a config's headers
        /// are applied. On success the caller receives the response and must dispose it.
        /// </summary>
        public static async Task<HttpResponseMessage> GetHeadResponseAsync( string url, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            using ( var request = CreateHttpRequest( HttpMethod.Head, url ) )
            {
                var response = await _client.SendAsync( request, HttpCompletionOption.ResponseHeadersRead, cancellationToken ).NoSync();
                if ( response.IsSuccessStatusCode )
                {
                    return response;
                }
                else 
                {
                    throw new ApiException( response.StatusCode, "/", url );
                }
            }
        }
        
        /// <summary>
        /// Returns the undisposed response with its body still unread, for a caller that reads
        /// headers or streams the content itself; that caller must dispose the response.
        /// </summary>
        public static async Task<HttpResponseMessage> GetHttpGETResponseAsync( string service, IClientConfig config = null,
            List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            var response = await  GetResponseAsync(HttpMethod.Get, service, config, null, queryParameters, cancellationToken).NoSync();

            if ( response.IsSuccessStatusCode )
            {
                return response;
            }
            else 
            {
                throw new ApiException( response.StatusCode, "/", service );
            }
        }
        
        /// <summary>
        /// Sends the optional JSON body with HttpMethod.Post and, on success, returns the response
        /// for the caller to read and dispose.
        /// </summary>
        public static async Task<HttpResponseMessage> GetHttpPUTResponseAsync( string service, IClientConfig config = null, JObject body = null,
            List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            using ( HttpContent content = body != null ? new StringContent( body.ToString(), Encoding.UTF8, "application/json" ) : null )
            {
                var response = await GetResponseAsync( HttpMethod.Post, service, config, content, queryParameters, cancellationToken ).NoSync();

                if ( response.IsSuccessStatusCode )
                {
                    return response;
                }
                else
                {
                    throw new ApiException( response.StatusCode, "/", service );
                }
            }
        }

        private static async Task<HttpResponseMessage> GetResponseAsync( HttpMethod method, string service, IClientConfig config = null,
            HttpContent content = null, List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            config = config ?? new DefaultOAuth2ClientConfig();

            string url = BuildUrl( service, config, queryParameters );

            // The request is disposed after sending, but the returned response stays usable and
            // belongs to the caller.
            using ( var request = CreateHttpRequest( method, url ) )
            {
                config.ApplyHeaders( request.Headers );
                if ( content != null )
                {
                    request.Content = content;
                }
                return await _client.SendAsync( request, HttpCompletionOption.ResponseHeadersRead, cancellationToken ).NoSync();
            }
        }

        public static async Task<bool> GetIsSuccessCodeAsync( string service,
            HttpMethod method = null,
            IClientConfig config = null, JObject body = null,
            List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Defaults to GET. A non-success status returns false instead of throwing, though
            // exceptions raised by SendAsync, such as cancellation, still propagate.
            method = method ?? HttpMethod.Get;
            using ( HttpContent content = body != null ? new StringContent( body.ToString(), Encoding.UTF8, "application/json" ) : null )
            {
                using ( var response = await GetResponseAsync(method, service, config, content, queryParameters, cancellationToken).NoSync() )
                {
                    return response.IsSuccessStatusCode;
                }
            }
        }

        public static async Task<T> PutAsync<T>( string service, JObject body, IClientConfig config = null,
            List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Sends PUT through the private overload, which serializes the JObject; a null body
            // throws there when ToString is called.
            return await PutAsync<T>( service, body, HttpMethod.Put, config, queryParameters, cancellationToken );
        }

        public static async Task<T> PostAsync<T>( string service, JObject body, IClientConfig config = null,
            List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Takes the same path as the PUT overload but sends POST as the method.
            return await PutAsync<T>( service, body, HttpMethod.Post, config, queryParameters, cancellationToken );
        }

        private static async Task<T> PutAsync<T>( string service, JObject body, HttpMethod method, IClientConfig config = null,
            List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // The body must not be null. The content is disposed only after RequestAsync has read
            // and deserialized the response.
            using ( var content = new StringContent( body.ToString(), Encoding.UTF8, "application/json" ) )
            {
                return await RequestAsync<T>( method, service, config, content, queryParameters, cancellationToken );
            }
        }

        /// <summary>
        /// Sends the given content with POST. The content is attached to the request, and disposing
        /// an HttpRequestMessage also disposes its Content, so this content cannot be sent again
        /// afterwards.
        /// </summary>
        public static async Task<T> PutAsync<T>( string service, HttpContent content, IClientConfig config = null,
                    List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            return await RequestAsync<T>( HttpMethod.Post, service, config, content, queryParameters, cancellationToken );
        }

        /// <summary>
        /// Posts the file at filePath as a stream, typed application/octet-stream unless
        /// contentType says otherwise.
        /// </summary>
        public static async Task<T> PutFileAsync<T>( string service, string filePath, string contentType = "application/octet-stream", IClientConfig config = null,
                    List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            using ( var httpContent = await CreateHttpContent( filePath, contentType ).NoSync() )
            {
                return await RequestAsync<T>( HttpMethod.Post, service, config, httpContent, queryParameters, cancellationToken );
            }
        }

        public static async Task<T> DeleteAsync<T>( string service, JObject body = null, IClientConfig config = null,
                    List<KeyValuePair<string, string>> queryParameters = null, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // A null body sends DELETE without content; a JObject body goes as UTF-8 JSON.
            using ( var content = body != null ? new StringContent( body.ToString(), Encoding.UTF8, "application/json" ) : null )
            {
                return await RequestAsync<T>( HttpMethod.Delete, service, config, content, queryParameters, cancellationToken );
            }
        }
    }
}
