namespace BatMobile.SkeletonImpl.Users
{
    /// <summary>
    /// Page that hosts a <see cref="UserManager"/>: it says whether the user may be edited.
    /// </summary>
    public interface IUserContext
    {
        bool CanEditUser();
    }
}
