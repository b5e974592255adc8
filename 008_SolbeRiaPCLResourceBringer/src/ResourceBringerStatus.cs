namespace SolbeRia.PCL.ResourceBringer {
    /// <summary>
    /// Represent The possible Availability Status of the ResourceBringer
    /// </summary>
    public enum ResourceBringerStatus {
        /// <summary>
        /// The ResourceBringer is currently available
        /// </summary>
        Available,
        /// <summary>
        /// The Configured Server has been reached but unable to execute request <see cref="ResourceBringerService.RequestStatus"/>
        /// </summary>
        NoConnection,
        /// <summary>
        /// The Configured Server has been reached but does not respond correctly to request <see cref="ResourceBringerService.RequestStatus"/>
        /// </summary>
        ServerError,
        /// <summary>
        /// The execution of the this <see cref="ResourceBringerService.RequestStatus"/> method have been canceled
        /// </summary>
        Cancelled,
        /// <summary>
        /// An unknown error occurred with this request
        /// </summary>
        UnknownError,
    }

    /// <summary>
    /// PDF is fixed at 0 and each following member counts up by one, so inserting a member shifts
    /// the stored values of all later ones.
    /// </summary>
    public enum ResourceFormat {
        PDF = 0,
        PNG,
        JPG,
        JPEG,
        GIF,
        BMP,
        NONE
    }

    /// <summary>
    /// IMAGE is fixed at 0 and the following members count up by one, so their order determines
    /// their numeric values.
    /// </summary>
    public enum ResourceOutputFormat {
        IMAGE = 0,
        PDF,
        ORIGINAL
    }
}
