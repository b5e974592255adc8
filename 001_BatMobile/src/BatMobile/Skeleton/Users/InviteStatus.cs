namespace BatMobile.Skeleton.Users
{
    /// <summary>
    /// Status of an invitation to a space.
    /// </summary>
    public enum InviteStatus
    {
        PENDING
    }
}
