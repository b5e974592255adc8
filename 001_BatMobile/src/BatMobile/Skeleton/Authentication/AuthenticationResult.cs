namespace BatMobile.Skeleton.Authentication
{
    /// <summary>
    /// Status Code to manage the results of connection.
    /// </summary>
    public enum AuthenticationResult
    {
        /// <summary>
        /// A result instance must be has some results.
        /// /!\ This value must be only used as "a result instance" value.
        /// </summary>
        None = 0x000000,

        /// <summary>
        /// Fail type of results.
        /// </summary>
        Fail = 0x000001,

        /// <summary>
        /// Success type of results.
        /// </summary>
        Success = 0x000002,

        /// <summary>
        /// Logged with local informations (user was already logged)
        /// Use #Success if you don't need to distinguish this kind of success.
        /// </summary>
        LocalSuccess = 0x000004,

        /// <summary>
        /// Valid identifiers, but forbidden type (not supported by current app version).
        /// Use #Fail if you don't need to distinguish this kind of failure.
        /// </summary>
        UnauthorizedUserType = 0x000008,

        /// <summary>
        /// Cannot connect du to connection failure, but no local one available.
        /// Use #Fail if you don't need to distinguish this kind of failure.
        /// </summary>
        NoConnectionNoLocalUser = 0x000010,

        /// <summary>
        /// SSL security failure (invalid SSL certificate).
        /// Use #Fail if you don't need to distinguish this kind of failure.
        /// </summary>
        SSLTrustFailure = 0x000020,

        /// <summary>
        /// Unknown technical error.
        /// Use #Fail if you don't need to distinguish this kind of failure.
        /// </summary>
        UnknownError = 0x000040,

        /// <summary>
        /// Server is off or too old.
        /// Use #Fail if you don't need to distinguish this kind of failure.
        /// </summary>
        ServerStateOffError = 0x000080,

        /// <summary>
        /// Server session expired.
        /// Use #Fail if you don't need to distinguish this kind of failure.
        /// </summary>
        ExpiredSession = 0x000100,

        /// <summary>
        /// Login canceled by user.
        /// Use #Fail if you don't need to distinguish this kind of failure.
        /// </summary>
        Cancel = 0x000200,

        /// <summary>
        /// User is not fully setted and has never connected (no validation process yet)
        /// </summary>
        UserAccountNotFullySetUp = 0x000400,

        /// <summary>
        /// Credentials are fine, but the forbidden space must be changed
        /// </summary>
        ForbiddenSpace = 0x000800,

        /// <summary>
        /// User account temporarily disabled.
        /// </summary>
        UserAccountTemporarilyDisabled = 0x001000,

        /// <summary>
        ///  No slot available for this device
        /// </summary>
        NoSlotAvailableForDevice = 0x002000,

        /// <summary>
        /// Internal error when trying to request a slot
        /// </summary>
        SlotRequestError = 0x004000,
    }
}
