// Stand-in for the Android head's BackgroundTask (002 Droid/SDK/BackgroundTask.cs): as there, the
// action is awaited on the caller's context; no background mode is asked of the system.
using System;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;

namespace BatMobile.Host.Platform
{
    public class HostBackgroundTask : IBackgroundTask
    {
        public async Task<T> RunCodeInBackgroundMode<T>(Func<Task<T>> action)
        {
            return await action();
        }

        public async Task RunCodeInBackgroundMode(Func<Task> action)
        {
            await action();
        }
    }
}
