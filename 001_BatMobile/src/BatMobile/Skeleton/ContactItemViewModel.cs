/*
 * One contact entry in the view: an icon, a title and a MutexAsyncCommand, all set by the
 * constructor. The plain auto-property setters raise no change notifications.
 */
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton
{
    public class ContactItemViewModel : ObservableObject
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public MutexAsyncCommand Command { get; set; }

        public ContactItemViewModel(string icon, string title, MutexAsyncCommand command)
        {
            Icon = icon;
            Title = title;
            Command = command;
        }
    }
}
