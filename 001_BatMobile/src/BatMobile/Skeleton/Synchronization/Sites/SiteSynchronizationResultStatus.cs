namespace BatMobile.Skeleton.Synchronization.Sites
{
    /// <summary>
    /// Outcome of the synchronization of a site or a plan.
    /// </summary>
    public enum SiteSynchronizationResultStatus
    {
        Successfull,
        Canceled,
        InError
    }
}
