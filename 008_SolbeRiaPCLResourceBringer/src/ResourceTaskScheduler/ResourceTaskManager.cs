/*
 * Runs tasks on a scheduler built with the constructor's limit, while callers using the same id
 * can share one running task. ManageTaskAsync takes a task that has not been started. It starts
 * that task, or it awaits an unfinished task already registered under the id if that task's token
 * is not cancelled. Every exit removes the id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SolbeRia.PCL.ResourceBringer.ResourceTaskScheduler
{
    public class ResourceTaskManager : IResourceTaskManager
    {
        LimitedConcurrencyLevelTaskScheduler _scheduler;
        ConcurrentDictionary<String, Tuple<Task,CancellationToken>> _concurrentTasksDictionary;

        public ResourceTaskManager(int maximumParalellTasks)
        {
            _scheduler = new LimitedConcurrencyLevelTaskScheduler(maximumParalellTasks);
            _concurrentTasksDictionary = new ConcurrentDictionary<String, Tuple<Task, CancellationToken>>();
        }

        public async Task ManageTaskAsync(String id, Task task, CancellationToken token)
        {
            try
            {
                // The first caller for an id registers its own task and starts it.
                if (_concurrentTasksDictionary.TryAdd(id, new Tuple<Task,CancellationToken>(task,token)))
                {
                    task.Start(_scheduler);
                    await task.ConfigureAwait(false);
                }
                else if (_concurrentTasksDictionary.TryGetValue(id, out Tuple<Task, CancellationToken> taskInDict) && !taskInDict.Item1.IsCompleted)
                {
                    // A joining caller never starts its own task while the registered one is live.
                    // If the registered task's token is cancelled, the caller runs its own task
                    // without registering it.
                    if (!taskInDict.Item2.IsCancellationRequested)
                    {
                        await taskInDict.Item1.ConfigureAwait(false);
                    }
                    else
                    {
                        task.Start(_scheduler);
                        await task.ConfigureAwait(false);
                    }
                }
                else
                {
                    // Reached when the registered task has already completed, or was removed
                    // between TryAdd and TryGetValue.
                    task.Start(_scheduler);
                    await task.ConfigureAwait(false);
                }
            } catch (Exception ex)
            {
                throw ex;
            } finally
            {
                // Removal runs on success and failure alike, so a later call with the same id
                // starts afresh.
                _concurrentTasksDictionary.TryRemove(id,out Tuple<Task, CancellationToken> t);
            }
        }
    }
}
