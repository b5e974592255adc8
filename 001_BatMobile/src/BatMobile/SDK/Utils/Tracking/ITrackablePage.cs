/*
 * Page that gives a friendly name for tracking and says whether to track it only once.
 */
namespace BatMobile.SDK.Utils.Tracking
{
    public interface ITrackablePage
    {
        string FriendlyName { get; }
        bool TrackOnce { get; }
    }
}
