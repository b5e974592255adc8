using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SolbeRia.PCL.ResourceBringer.ResourceTaskScheduler
{
    /// <summary>
    /// Runs the tasks it is given on the thread pool, at most the given number at a time; the
    /// others wait their turn.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        private readonly TaskScheduler _limitedScheduler;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            _limitedScheduler = new ConcurrentExclusiveSchedulerPair(Default, maxDegreeOfParallelism).ConcurrentScheduler;
        }

        protected override void QueueTask(Task task)
        {
            Task.Factory.StartNew(() => TryExecuteTask(task), CancellationToken.None, TaskCreationOptions.None, _limitedScheduler);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return Enumerable.Empty<Task>();
        }
    }
}
