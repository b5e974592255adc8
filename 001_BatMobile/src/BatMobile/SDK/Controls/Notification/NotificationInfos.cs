namespace BatMobile.SDK.Controls.Notification
{
    public class NotificationInfos
    {
        public const int DEFAULT_DURATION = 4000;

        public string Text { get; set; }
        public NotificationMode Mode { get; set; }
        public int Duration { get; set; }

        /// <summary>
        /// Option de la notification
        /// si null, reprendra la valeur par défaut de NotificationOption.Default
        /// </summary>
        public NotificationOption Option { get; set; }

        public NotificationInfos(string text, NotificationMode mode = NotificationMode.Info, int duration = DEFAULT_DURATION, NotificationOption option = null)
        {
            Text = text;
            Mode = mode;
            Duration = duration;
            // A null option becomes NotificationOption.Default, so Option is non-null after
            // construction. The setter can still assign null later.
            Option = option ?? NotificationOption.Default;
        }
    }
}
