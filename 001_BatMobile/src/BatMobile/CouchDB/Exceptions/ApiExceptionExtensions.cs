/*
 * Classifies an ApiException by its HTTP status and by the error code parsed from its JSON body,
 * and converts version errors into a VersionException. Each check parses Content again through
 * GetApiErrorDto.
 */
using System.Net;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Synchronization.Exceptions;
using Newtonsoft.Json;

namespace BatMobile.CouchDB.Exceptions
{
	public static class ApiExceptionExtensions
	{
		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, this is true for a 404 whose code is
		/// document_not_found, or for any 410 whatever its body.
		/// </summary>
		public static bool IsDocumentMissing(this ApiException exception) =>
			exception is { StatusCode: (HttpStatusCode) 404, } && exception.GetApiErrorDto()?.Error == "document_not_found"
			|| exception is { StatusCode: (HttpStatusCode) 410, };

		public static bool IsVersionException(this ApiException exception) =>
			exception?.StatusCode == (HttpStatusCode) 403
			&& exception.GetApiErrorDto() is { } apiError
			&& (apiError.IsKnownError(ApiKnownError.VersionTooOld) || apiError.IsKnownError(ApiKnownError.VersionTooRecent));
		
		public static bool IsStatusErrorException(this ApiException exception) =>
			exception?.StatusCode == (HttpStatusCode) 403
			&& exception.GetApiErrorDto() is { } apiError
			&& (apiError.IsKnownError(ApiKnownError.StatusError));

		/// <summary>
		/// Returns null when the exception is null, when the body cannot be parsed, or when the
		/// code is not one of the two version codes.
		/// </summary>
		public static VersionException ToVersionException(this ApiException exception)
		{
			if (exception is not null && exception.GetApiErrorDto() is { } apiError)
			{
				switch (apiError.Error)
				{
					case "version_too_old":
						return new VersionException(VersionError.TooOld);
					case "version_too_recent":
						return new VersionException(VersionError.TooRecent);
						
				}
			}

			return null;
		}
		
		/// <summary>
		/// Any deserialization exception is swallowed, so missing or malformed Content gives null
		/// instead of throwing.
		/// </summary>
		public static ApiErrorDto GetApiErrorDto(this ApiException apiException)
		{
			try
			{
				return JsonConvert.DeserializeObject<ApiErrorDto>(apiException.Content);
			}
			catch
			{
				// ignored
			}

			return null;
		}
	}
}
