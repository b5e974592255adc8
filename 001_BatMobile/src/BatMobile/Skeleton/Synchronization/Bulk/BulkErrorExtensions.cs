/*
 * Maps the error string of a bulk response to BulkError, and BulkError to an HTTP status.
 */
using System.Net;

namespace BatMobile.Skeleton.Synchronization.Bulk
{
    public static class BulkErrorExtensions
    {
        /// <summary>
        /// Matching is exact and case-sensitive. A null, "Conflict" or any other unknown string
        /// gives Unknown.
        /// </summary>
        public static BulkError StringToBulkError(this string? error)
        {
            switch (error)
            {
                case "missing_stub":
                    return BulkError.MissingStub;
                case "conflict":
                    return BulkError.Conflict;
                case "forbidden":
                    return BulkError.Forbidden;
                case "not_found":
                    return BulkError.NotFound;
                default:
                    return BulkError.Unknown;
            }
        }

        /// <summary>
        /// Unknown falls out of the switch and returns default(HttpStatusCode), which is 0 and not
        /// a real status. MissingStub maps to 400 Bad Request.
        /// </summary>
        public static HttpStatusCode ToHttpStatusCode(this BulkError bulkError)
        {
            switch (bulkError)
            {
                case BulkError.Conflict:
                    return HttpStatusCode.Conflict;
                case BulkError.Forbidden:
                    return HttpStatusCode.Forbidden;
                case BulkError.NotFound:
                    return HttpStatusCode.NotFound;
                case BulkError.MissingStub:
                    return HttpStatusCode.BadRequest;
            }

            return default;
        }
    }
}
