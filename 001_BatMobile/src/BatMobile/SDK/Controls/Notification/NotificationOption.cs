/*
 * Holds one notification option as an icon, a title and an async action, with a default icon and
 * title for when only the action is given.
 */
using System;
using System.Threading.Tasks;

using BatMobile.Wording;

namespace BatMobile.SDK.Controls.Notification
{
    public class NotificationOption
    {
        private static readonly string DefaultIcon = '\uf013'.ToString();
        /// <summary>
        /// Read once when the type is first initialized, so later changes to the wording value do
        /// not reach it.
        /// </summary>
        private static readonly string DefaultTitle = Wording.Skeleton.options;

        public string Icon { get; set; }
        public string Title { get; set; }
        public Func<Task> Task { get; set; }

        public NotificationOption(string optionIcon, string optionTitle, Func<Task> optionTask)
        {
            Icon = optionIcon;
            Title = optionTitle;
            Task = optionTask;
        }

        public NotificationOption(Func<Task> optionTask) : this(DefaultIcon, DefaultTitle, optionTask) { }

        /// <summary>
        /// Its Task is null, so code that runs an option's Task must check for null first.
        /// </summary>
        public static NotificationOption Default = new NotificationOption(DefaultIcon, DefaultTitle, null);
    }
}
