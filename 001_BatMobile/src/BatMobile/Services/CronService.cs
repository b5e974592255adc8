/*
 * Runs named background jobs in a loop: each job runs, waits its interval, then runs again until
 * its cancellation source is cancelled. A job id maps to the cancellation sources of its running
 * loops, and these are guarded by one static AsyncLock, so StartNewTaskAsync can cancel any loop
 * already running under that id before starting a new one. A cancelled loop removes its own source
 * once it notices the cancellation. Instance gives a lazily created shared service, though the
 * constructor is public too.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using BatMobile.Utils;

namespace BatMobile.Services
{
    public class CronService
    {
        readonly List<CronTask> _tasks;
        readonly Dictionary<string, List<CancellationTokenSource>> _cancellationTokens;
        static volatile CronService _instance;
        static object _instanceLock = new object();
        static readonly AsyncLock _mutex = new AsyncLock();

        public CronService()
        {
            _tasks = new List<CronTask>();
            _cancellationTokens = new Dictionary<string, List<CancellationTokenSource>>();
        }

        /// <summary>
        /// Called only while _mutex is held. A null or empty id, or a null source, is ignored, so
        /// such a loop cannot be reached by CancelTaskAsync.
        /// </summary>
        void AddTaskCancellationToken(string taskId, CancellationTokenSource token)
        {
            if (!string.IsNullOrEmpty(taskId) && token != null)
            {
                if (_cancellationTokens.ContainsKey(taskId))
                {
                    _cancellationTokens[taskId].Add(token);
                }
                else
                {
                    _cancellationTokens[taskId] = new List<CancellationTokenSource> { token };
                }
            }
        }

        async Task AddTaskIfNeededAsync(CronTask task)
        {
            using (await _mutex.LockAsync())
            {
                if (!_tasks.Contains(task))
                {
                    _tasks.Add(task);
                }
            }
        }

        /// <summary>
        /// Only the first call creates and registers a source; recursive calls pass it on, so a
        /// loop keeps one source for its whole life. waitingFirst applies to the first round only,
        /// because recursion passes the default false. Example: Interval 60000 with waitingFirst
        /// true waits one minute, then runs the job, waits one minute, and so on.
        /// </summary>
        async Task LaunchTaskAsync(CronTask task, CancellationTokenSource tokenSource = null, bool waitingFirst = false)
        {
            var fetchTokenSource = tokenSource ?? new CancellationTokenSource();
            if (tokenSource == null)
            {
                using (await _mutex.LockAsync())
                {
                    AddTaskCancellationToken(task.Id, fetchTokenSource);
                }
            }

            if (!waitingFirst)
            {
                await task.Task(fetchTokenSource.Token).NoSync();
            }

            try
            {
                // Cancellation during the delay ends the wait early and is swallowed; the check
                // below then stops the loop.
                await Task.Delay(task.Interval, fetchTokenSource.Token).NoSync();
            }
            catch (TaskCanceledException)
            {
            }

            if (!fetchTokenSource.IsCancellationRequested)
            {
                await LaunchTaskAsync(task, fetchTokenSource).NoSync();
            }
            else
            {
                using (await _mutex.LockAsync())
                {
                    _cancellationTokens[task.Id].Remove(fetchTokenSource);
                }
            }
        }

        /// <summary>
        /// Cancels the sources but does not remove them; each loop removes its own after stopping.
        /// An unknown id does nothing.
        /// </summary>
        public async Task CancelTaskAsync(string taskId)
        {
            using (await _mutex.LockAsync())
            {
                if (_cancellationTokens.ContainsKey(taskId))
                {
                    foreach (var token in _cancellationTokens[taskId])
                    {
                        token.Cancel();
                    }
                }
            }
        }

        public async Task StartNewTaskAsync(CronTask task, bool waitingFirst = false)
        {
            await AddTaskIfNeededAsync(task);
            await CancelTaskAsync(task.Id);
            // The returned task completes only after this loop has been cancelled.
            await LaunchTaskAsync(task, null, waitingFirst);
        }

        public static CronService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new CronService();
                        }
                    }
                }

                return _instance;
            }
        }
    }

    public struct CronTask
    {
        public string Id { get; set; }

        public int Interval { get; set; }

        public Func<CancellationToken, Task> Task { get; set; }
    }
}
