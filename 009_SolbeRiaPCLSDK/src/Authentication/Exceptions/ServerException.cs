/*
 * Carries a failed server call's HTTP status, raw response content and service name.
 */
using System;
using System.Net;

namespace SolbeRia.PCL.SDK.Authentication.Exceptions
{
    public class ServerException : Exception
    {
        public HttpStatusCode StatusCode { get; set; }

        public string Content { get; set; }

        public string Service { get; set; }
    }
}
