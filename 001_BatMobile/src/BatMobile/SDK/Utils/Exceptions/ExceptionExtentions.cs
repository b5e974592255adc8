/*
 * Classifies exceptions for error handling: network failures by type or by type name, SSL failures
 * by a platform-specific check, and an exception chain as a flat sequence starting with the outer
 * exception.
 */
using BatMobile.CouchDB.Exceptions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.SDK.Utils.Exceptions
{
    public static class ExceptionExtentions
    {
        public static bool IsNetWorkException(this Exception e)
        {
            // The name check catches platform exceptions such as UnknownHostException without
            // referencing their type, and TaskCanceledException also counts, so both timeouts and
            // cancellations return true.
            return e is System.Net.WebException || e is SocketException || e is HttpRequestException || e.GetType().Name.Contains("UnknownHostException") || e is TaskCanceledException || e is ConnectionFailedException;
        }

        public static bool IsSslFailureException(this Exception e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android only the base type name of the inner exception is checked, and a null
                // exception or a null inner exception gives false.
                return e?.InnerException?.GetType().BaseType.Name.Equals("SSLException") == true;
            }

            var requestException = e as HttpRequestException;
            // On other platforms only an HttpRequestException whose message contains SSL counts.
            return requestException?.Message.Contains("SSL") == true;
        }

        public static IEnumerable<Exception> InnerExceptionsAndSelf(this Exception ex)
        {
            // Yields the outer exception first, then each InnerException until null, and a null
            // start yields nothing.
            while (ex != null)
            {
                yield return ex;
                ex = ex.InnerException;
            }
        }
    }
}
