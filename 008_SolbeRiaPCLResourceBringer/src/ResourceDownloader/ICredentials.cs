/*
 * Contract for objects that add their own values to an outgoing request's headers.
 */
using System.Net.Http.Headers;

namespace SolbeRia.PCL.ResourceBringer.ResourceDownloader {
    public interface ICredentials {
        void ApplyHeaders(HttpRequestHeaders headers);
    }
}
