namespace BatMobile.Skeleton.Users
{
    /// <summary>
    /// Roles of the former rights model, mapped to statuses and profiles by UserExtensions and DefaultApplicationProfils.
    /// </summary>
    public enum ObsoleteApplicationRoles
    {
        ADMIN,
        EDITOR,
        PROJECT_MANAGER,
        PROGRAM_MANAGER,
        SUBCONTRACTOR,
        CUSTOMER,
        READER
    }
}
