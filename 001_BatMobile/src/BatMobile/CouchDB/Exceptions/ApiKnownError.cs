namespace BatMobile.CouchDB.Exceptions
{
    /// <summary>
    /// Enum contained to identify the API error with the list of HttpError
    /// </summary>
    public enum ApiKnownError
    {
        /// <summary>
        /// Known API error codes matched against HTTP error responses.
        /// </summary>
        DocumentNotFound,
        DatabaseAccessForbidden,
        DuplicateUserMail,
        InvalidPasswordBlacklisted,
        VersionTooOld,
        VersionTooRecent,
        StatusError,
        PersonNameInvalidCharacters,
        NoJobCreated
    }
}
