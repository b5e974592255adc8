namespace BatMobile.Skeleton.Spaces
{
    /// <summary>
    /// Holds the source space of the space migration in progress. While none is set, spaced
    /// services built with it fall back to the session's space.
    /// </summary>
    public class SpaceMigrationHandler
    {
        public static SpaceMigrationHandler Instance { get; } = new SpaceMigrationHandler();

        /// <summary>
        /// Source id of the space the migration reads from; null when no migration runs.
        /// </summary>
        public string SourceId { get; set; }
    }
}
