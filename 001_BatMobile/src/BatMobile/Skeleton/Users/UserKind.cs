namespace BatMobile.Skeleton.Users
{
    /// <summary>
    /// Kind of a user account. An individual is a final client. NONE is the default, for a user whose kind is not given.
    /// </summary>
    public enum UserKind
    {
        NONE,
        INDIVIDUAL
    }
}
