/*
 * Runs an async delegate in background mode, with or without a result.
 */
using System;
using System.Threading.Tasks;

namespace BatMobile.SDK.Utils
{
    public interface IBackgroundTask
    {
        Task<T> RunCodeInBackgroundMode<T>(Func<Task<T>> action);
        Task RunCodeInBackgroundMode(Func<Task> action);
    }
}
