/*
 * Base for the web service clients. Each subclass supplies a relative URL, and every request
 * helper sends it through WebServicesClient, wrapped by AuthenticationTokenRefresher. Before each
 * call, the caller's query parameters are extended with global ones: the client name and the app
 * version. A default OAuth2 client config is used when none is given, and an explicit service path
 * overrides RelativeUrl for that call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Licenses.Device;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Authentication;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace BatMobile.Synchronization.Services
{
    public abstract class ServiceBase
    {
        /// <summary>
        /// Built once, when the type initializes. The version entry holds the app version string
        /// read at that time.
        /// </summary>
        public static readonly List<KeyValuePair<string, string>> GLOBAL_QUERY_PARAMETERS =
            new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("client", BelneRelApplication.BelneRel_Mobile.ToString()),
                new KeyValuePair<string, string>("version", AppInfo.VersionString)
            };

        /// <summary>
        /// Subclasses often build this from base.RelativeUrl plus one segment, so a path grows down
        /// the class chain.
        /// </summary>
        protected abstract string RelativeUrl { get; }

        protected IClientConfig ClientConfig { get; }

        /// <summary>
        /// A null config falls back to a new DefaultOAuth2ClientConfig, so ClientConfig is never
        /// null afterwards.
        /// </summary>
        public ServiceBase(IClientConfig clientConfig = null)
        {
            ClientConfig = clientConfig ?? new DefaultOAuth2ClientConfig();
        }

        /// <summary>
        /// Appends the global parameters to the caller's own list and returns that same list, so
        /// the caller's list is changed. A null list starts as an empty one. Example: passing
        /// [("version","1.2")] yields [("version","1.2"), ("client", ...), ("version", app
        /// version)], with two version keys.
        /// </summary>
        protected List<KeyValuePair<string, string>> GetQueryParametersFromRequired(
            List<KeyValuePair<string, string>> queryParameters)
        {
            if (queryParameters == null) queryParameters = new List<KeyValuePair<string, string>>();
            var list = GetGlobalQueryParameters();
            if (list != null) queryParameters.AddRange(list);
            return queryParameters;
        }

        /// <summary>
        /// Overridable; returning null makes the method above add nothing.
        /// </summary>
        protected virtual List<KeyValuePair<string, string>> GetGlobalQueryParameters()
        {
            return GLOBAL_QUERY_PARAMETERS;
        }

        /// <summary>
        /// The request is passed as a delegate, so it only starts when the refresher invokes it.
        /// Every helper below routes through here.
        /// </summary>
        protected virtual async Task<T> HandleServiceAsync<T>(Func<Task<T>> serviceTask)
        {
            return await AuthenticationTokenRefresher.TryGetAsync(serviceTask);
        }

        /// <summary>
        /// Parameters are merged inside the delegate, so the merge runs each time the delegate
        /// runs.
        /// </summary>
        protected virtual async Task<T> GetAsync<T>(string service = null,
            List<KeyValuePair<string, string>> queryParameters = default(List<KeyValuePair<string, string>>),
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return await HandleServiceAsync(() =>
                WebServicesClient.GetAsync<T>(service ?? RelativeUrl, ClientConfig,
                    GetQueryParametersFromRequired(queryParameters), cancellationToken));
        }

        /// <summary>
        /// Unlike the other helpers, this sends neither ClientConfig nor query parameters.
        /// </summary>
        protected virtual async Task<HttpResponseMessage> GetHeadResponseAsync(string service = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return await HandleServiceAsync(() =>
                WebServicesClient.GetHeadResponseAsync(service ?? RelativeUrl, cancellationToken));
        }


        protected virtual async Task<HttpResponseMessage> GetResponseAsync(string service = null,
            List<KeyValuePair<string, string>> queryParameters = default(List<KeyValuePair<string, string>>),
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return await HandleServiceAsync(() =>
                WebServicesClient.GetHttpGETResponseAsync(service ?? RelativeUrl, ClientConfig,
                    GetQueryParametersFromRequired(queryParameters), cancellationToken));
        }

        /// <summary>
        /// Returns the success flag of the response instead of a body. Method and body may be null.
        /// </summary>
        protected virtual async Task<bool> GetIsSuccessCodeAsync(string service = null,
            HttpMethod method = null, JObject body = null,
            List<KeyValuePair<string, string>> queryParameters = default(List<KeyValuePair<string, string>>),
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return await HandleServiceAsync(() => WebServicesClient.GetIsSuccessCodeAsync(service ?? RelativeUrl,
                method, ClientConfig, body, GetQueryParametersFromRequired(queryParameters), cancellationToken));
        }

        protected virtual async Task<T> PutAsync<T>(JObject body, string service = null,
            List<KeyValuePair<string, string>> queryParameters = default(List<KeyValuePair<string, string>>),
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return await HandleServiceAsync(() =>
                WebServicesClient.PutAsync<T>(service ?? RelativeUrl, body, ClientConfig,
                    GetQueryParametersFromRequired(queryParameters), cancellationToken));
        }

        protected virtual async Task<T> PostAsync<T>(JObject body, string service = null,
            List<KeyValuePair<string, string>> queryParameters = default(List<KeyValuePair<string, string>>),
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return await HandleServiceAsync(() =>
                WebServicesClient.PostAsync<T>(service ?? RelativeUrl, body, ClientConfig,
                    GetQueryParametersFromRequired(queryParameters), cancellationToken));
        }

        /// <summary>
        /// Sends the file at filePath with contentType, which is application/octet-stream unless
        /// given.
        /// </summary>
        protected virtual async Task<T> PutFileAsync<T>(string filePath, string service = null,
            string contentType = "application/octet-stream",
            List<KeyValuePair<string, string>> queryParameters = default(List<KeyValuePair<string, string>>),
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return await HandleServiceAsync(() =>
                WebServicesClient.PutFileAsync<T>(service ?? RelativeUrl, filePath, contentType, ClientConfig,
                    GetQueryParametersFromRequired(queryParameters), cancellationToken));
        }

        /// <summary>
        /// Not virtual, unlike its siblings, so subclasses cannot override it. The body is
        /// optional.
        /// </summary>
        protected async Task<T> DeleteAsync<T>(string service = null, JObject body = null,
            List<KeyValuePair<string, string>> queryParameters = default(List<KeyValuePair<string, string>>),
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return await HandleServiceAsync(() =>
                WebServicesClient.DeleteAsync<T>(service ?? RelativeUrl, body, ClientConfig,
                    GetQueryParametersFromRequired(queryParameters), cancellationToken));
        }

        /// <summary>
        /// Exposes the protected RelativeUrl, including any subclass additions.
        /// </summary>
        public virtual string GetRelativeUrl()
        {
            return RelativeUrl;
        }
    }
}
