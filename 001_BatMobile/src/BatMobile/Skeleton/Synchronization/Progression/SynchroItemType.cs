namespace BatMobile.Skeleton.Synchronization.Progression
{
    /// <summary>
    /// What a line of the synchronization progress stands for.
    /// </summary>
    public enum SynchroItemType
    {
        Referentiel,
        Site,
        Users
    }
}
