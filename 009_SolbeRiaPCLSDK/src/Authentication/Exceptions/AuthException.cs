/*
 * Carries an authentication failure's HTTP status, error code and description; the static pairs
 * give the code and message for a response without tokens and for a failed reconnection.
 */
using System;
using System.Net;

namespace SolbeRia.PCL.SDK.Authentication.Exceptions
{
    public class AuthException : Exception
    {
        public static readonly string NO_TOKEN_EXCEPTION = "no_tokens";
        public static readonly string NO_TOKEN_EXCEPTION_MSG = "No tokens found in response";

        public static readonly string RECONNECTION_FAILED_EXCEPTION = "reconnection_failed";
        public static readonly string RECONNECTION_FAILED_EXCEPTION_MSG = "Reconnection failed";
        public HttpStatusCode StatusCode { get; set; }

        public string Error { get; set; }

        public string Description { get; set; }
    }

}
