using System;
using System.Threading.Tasks;

namespace BatMobile.Services.Messager
{
    /// <summary>
    /// Extra choice of a message, shown as a button: its title and the action it runs.
    /// </summary>
    public struct Option
    {
        public string Title { get; }

        public Func<Task> Action { get; }

        public Option(string title, Func<Task> action)
        {
            Title = title;
            Action = action;
        }
    }
}
