/*
 * Pairs a deserialized OAuth2 response with the HTTP status it arrived with.
 */
using System.Net;

namespace SolbeRia.PCL.SDK.Authentication.Model
{
    public class OAuth2Result
    {
        public HttpStatusCode StatusCode { get; set; }

        public OAuth2Response Response { get; set; }
    }
}
