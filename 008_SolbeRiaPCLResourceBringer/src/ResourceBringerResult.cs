/*
 * Outcome of a fetch: either a path with a status, or a status with the exception that caused it.
 * Each exception-taking constructor chains to the basic one and fixes the status by the argument's
 * static type. ConnectionException gives NoConnection, RequestException gives ServerError, and any
 * other Exception gives UnknownError. The error properties not set by the chosen constructor stay
 * null.
 */
using System;
using SolbeRia.PCL.ResourceBringer.Exceptions;

namespace SolbeRia.PCL.ResourceBringer
{
    public class ResourceBringerResult
    {
        public String Path { get; private set; }
        public ResourceBringerStatus ResourceStatus { get; private set; }

        // Handled exceptions
        public ConnectionException ConnectionError { get; private set; }
        public RequestException RequestError { get; private set; }

        /// <summary>
        /// Set only through the Exception overload, which overload resolution picks when the
        /// argument is neither of the two specific exception types.
        /// </summary>
        public Exception UnknownError { get; private set; }
        public ResourceBringerResult(String path, ResourceBringerStatus resourceStatus)
        {
            Path = path;
            ResourceStatus = resourceStatus;
        }
        public ResourceBringerResult(String path, ConnectionException conEx) : this(path, ResourceBringerStatus.NoConnection)
        {
            ConnectionError = conEx;
        }
        public ResourceBringerResult(String path, RequestException requestEx) : this(path, ResourceBringerStatus.ServerError)
        {
            RequestError = requestEx;
        }
        public ResourceBringerResult(String path, Exception ex) : this(path, ResourceBringerStatus.UnknownError)
        {
            UnknownError = ex;
        }
    }
}
