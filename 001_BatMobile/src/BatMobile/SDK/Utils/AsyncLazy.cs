/*
 * Runs a factory on the thread pool only when the object is first awaited or started. After that,
 * every awaiter shares that single task.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace BatMobile.SDK.Utils
{
    public sealed class AsyncLazy<T>
    {
        readonly Lazy<Task<T>> instance;

        public AsyncLazy(Func<T> factory)
        {
            instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        public AsyncLazy(Func<Task<T>> factory)
        {
            instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        public TaskAwaiter<T> GetAwaiter()
        {
            return instance.Value.GetAwaiter();
        }

        public void Start()
        {
            // Reading Value starts the task without waiting for it.
            var unused = instance.Value;
        }
    }
}
