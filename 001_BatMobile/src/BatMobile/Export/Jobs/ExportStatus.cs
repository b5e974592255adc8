/*
 * State of an export job: analysing, pending, running, failed or finished.
 */
namespace BatMobile.Export.Jobs
{
    public enum ExportStatus
    {
        Analysing,
        Pending,
        Running,
        Failed,
        Finished
    }
}
