using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SolbeRia.PCL.ResourceBringer.ResourceDownloader {
    /// <summary>
    /// Contract for fetching remote resources over HTTP, with optional credentials and extra query
    /// parameters.
    /// </summary>
    public interface IResourceDownloader {
        /// <param name="credentials">Optional <see cref="ICredentials"/> object to be applied for authentication</param>
        void InitHttpCredentials(ICredentials credentials, List<KeyValuePair<string, string>> queryParameters = null);

        /// <summary>
        /// Retrieves a file from Http Destination
        /// </summary>
        /// <param name="url">The destination path</param>
        /// <param name="token">Optional <see cref="CancellationToken"/> object to cancel the request</param>
        /// <param name="contentType">Content type of the request (default: application/octet-stream)</param>
        /// <returns>A <see cref="Task<HttpResponseMessage>"/> object containing the response</returns>
        Task<HttpResponseMessage> DownloadResourceStream(string url, CancellationToken token, string contentType = "application/octet-stream");
    }
}
