/*
 * An exception holding the HTTP status code, the raw response body and the service name of a
 * failed API call; no message is passed to the base Exception.
 */
using System;
using System.Net;

namespace BatMobile.CouchDB.Exceptions
{
	public class ApiException : Exception
	{
		public HttpStatusCode StatusCode { get; set; }
		public string Content { get; set; }
		public string Service { get; set; }

		public ApiException(HttpStatusCode statusCode, string content, string service)
		{
			StatusCode = statusCode;
			Content    = content;
			Service    = service;
		}
	}
}
