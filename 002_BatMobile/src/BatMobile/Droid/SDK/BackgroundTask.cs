/*
 * Both overloads just await the supplied delegate and pass on its result or exception; no other
 * scheduling is done here.
 */
using System.Threading.Tasks;
using BatMobile.SDK.Utils;

namespace BatMobile.Droid.SDK
{
    public class BackgroundTask : IBackgroundTask
    {
        public async Task<T> RunCodeInBackgroundMode<T>(System.Func<Task<T>> action)
        {
            return await action();
        }

        public async Task RunCodeInBackgroundMode(System.Func<Task> action)
        {
            await action();
        }
    }
}
