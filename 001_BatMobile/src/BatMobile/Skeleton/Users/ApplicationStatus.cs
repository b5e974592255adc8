namespace BatMobile.Skeleton.Users
{
    /// <summary>
    /// Status of a user in a space. None is the default, for a user with no status in the space.
    /// </summary>
    public enum ApplicationStatus
    {
        None,
        Administrator,
        Manager,
        User,
        Subcontractor,
        ClientFinal
    }
}
