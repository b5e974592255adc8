// Stand-in for the Plugin.LocalNotification package. No device notification tray is rebuilt here: the
// notifications shown are kept in a list, and a tap on one is raised when told (OnNotificationActionTapped).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.LocalNotification.AndroidOption;
using Plugin.LocalNotification.EventArgs;

namespace Plugin.LocalNotification
{
    public static class LocalNotificationCenter
    {
        public static NotificationServiceImpl Current { get; } = new NotificationServiceImpl();

        private static readonly Dictionary<string, NotificationChannelRequest> Channels = new Dictionary<string, NotificationChannelRequest>();

        /// <summary>
        /// Creates the channel (Android's), or updates the one with that id.
        /// </summary>
        public static bool CreateNotificationChannel(NotificationChannelRequest request)
        {
            lock (Channels)
            {
                Channels[request.Id] = request;
            }
            return true;
        }
    }

    /// <summary>
    /// Keeps the notifications shown; showing one again with the same id replaces it, as on a device.
    /// </summary>
    public class NotificationServiceImpl
    {
        private readonly List<NotificationRequest> _shown = new List<NotificationRequest>();

        public event NotificationActionTappedEventHandler NotificationActionTapped;

        public Task<bool> AreNotificationsEnabled() => Task.FromResult(true);

        public Task<bool> RequestNotificationPermission() => Task.FromResult(true);

        public Task<bool> Show(NotificationRequest request)
        {
            lock (_shown)
            {
                _shown.RemoveAll(shown => shown.NotificationId == request.NotificationId);
                _shown.Add(request);
            }
            return Task.FromResult(true);
        }

        public Task<IList<NotificationRequest>> GetDeliveredNotificationList()
        {
            lock (_shown)
            {
                return Task.FromResult<IList<NotificationRequest>>(_shown.ToList());
            }
        }

        /// <summary>
        /// Raises NotificationActionTapped, as the platform does when the user taps a notification.
        /// </summary>
        public void OnNotificationActionTapped(NotificationActionEventArgs e) => NotificationActionTapped?.Invoke(e);
    }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ReturningData { get; set; }
        public AndroidOptions Android { get; set; } = new AndroidOptions();
    }
}

namespace Plugin.LocalNotification.AndroidOption
{
    public class AndroidOptions
    {
        public string ChannelId { get; set; }
    }

    public class NotificationChannelRequest
    {
        public string Id { get; set; }
        public bool EnableSound { get; set; }
        public bool ShowBadge { get; set; }
    }
}

namespace Plugin.LocalNotification.EventArgs
{
    public delegate void NotificationActionTappedEventHandler(NotificationActionEventArgs e);

    public class NotificationActionEventArgs
    {
        public NotificationRequest Request { get; set; }
        public bool IsTapped { get; set; }
    }
}
