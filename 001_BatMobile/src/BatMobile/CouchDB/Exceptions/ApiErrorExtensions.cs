/*
 * Maps ApiKnownError values to the error codes the API writes in its error body and to user-facing
 * messages, and matches a parsed ApiErrorDto against those codes. The out-parameter overload goes
 * through every enum value in declaration order and returns the first one whose code equals the
 * DTO's Error.
 */
using System;
using System.Linq;
using BatMobile.Wording;
using Newtonsoft.Json;

namespace BatMobile.CouchDB.Exceptions
{
	public static class ApiErrorExtensions
	{
		/// <summary>
		/// Returns the code string the API uses for each known error.
		/// </summary>
		public static string ValueToString(this ApiKnownError knownError) =>
			knownError switch
			{
				ApiKnownError.DocumentNotFound     => "document_not_found",
				ApiKnownError.DatabaseAccessForbidden     => "db_access_forbidden",
				ApiKnownError.DuplicateUserMail    => "duplicate_user_mail",
				ApiKnownError.InvalidPasswordBlacklisted => "invalidPasswordBlacklistedMessage",
				ApiKnownError.VersionTooOld        => "version_too_old",
				ApiKnownError.VersionTooRecent     => "version_too_recent",
				ApiKnownError.StatusError          => "status_error",
				ApiKnownError.PersonNameInvalidCharacters => "error-person-name-invalid-character",
				ApiKnownError.NoJobCreated         => "no_job_created",
				_                                  => string.Empty
			};

		/// <summary>
		/// Only two errors have a custom message; any other value gets an empty string.
		/// </summary>
		public static string GetCustomMessage(this ApiKnownError knownError) =>
			knownError switch
			{
				ApiKnownError.PersonNameInvalidCharacters => Wording.Skeleton.personNameInvalidCharactersMessage,
				ApiKnownError.NoJobCreated => Wording.Business.noJobCreatedMessage,
				_ => string.Empty
			};
		
		/// <summary>
		/// string.Equals compares ordinally and case-sensitively, so "Document_Not_Found" would not
		/// match DocumentNotFound.
		/// </summary>
		public static bool IsKnownError(this ApiErrorDto error, ApiKnownError knownError) =>
			string.Equals(error.Error, knownError.ValueToString());

		/// <summary>
		/// Looks for the code as a substring of the Reason text instead of comparing Error exactly.
		/// </summary>
		public static bool ReasonContains(this ApiErrorDto error, ApiKnownError knownError) =>
			error.Reason.Contains(knownError.ValueToString());

		public static bool IsKnownError(this ApiErrorDto error, out ApiKnownError? knownError)
		{
			foreach (var errorValue in Enum.GetValues(typeof(ApiKnownError)).Cast<ApiKnownError>())
			{
				if (!error.IsKnownError(errorValue))
					continue;

				knownError = errorValue;
				return true;
			}

			knownError = null;
			return false;
		}
	}
}
