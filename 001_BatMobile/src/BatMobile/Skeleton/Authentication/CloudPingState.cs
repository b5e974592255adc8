/*
 * Ping status values: None with no host, Loading while pending, then Responding or NotResponding.
 */
namespace BatMobile.Skeleton.Authentication
{
    public enum CloudPingState
    {
        None,
        Responding,
        Loading,
        NotResponding
    }
}
