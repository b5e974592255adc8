/*
 * Exception carrying the HTTP status code and reason phrase of a failed request; neither value is
 * passed to the base message.
 */
using System;
using System.Net;

namespace SolbeRia.PCL.ResourceBringer.Exceptions {
    public class RequestException : Exception {
        public HttpStatusCode ErrorStatusCode { get; private set; }
        public string ReasonPhrase { get; private set; }

        public RequestException(HttpStatusCode errorStatusCode, string reasonPhrase) {
            ErrorStatusCode = errorStatusCode;
            ReasonPhrase = reasonPhrase;
        }
    }
}
