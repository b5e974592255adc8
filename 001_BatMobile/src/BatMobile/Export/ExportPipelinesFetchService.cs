/*
 * Polls the export service for progress on exports that are not yet finished. Start registers
 * FetchExportPipelinesAsync as a periodic cron task. Each run reads pending jobs and their
 * pipelines from local storage, and five workers drain them from a shared queue, refreshing jobs,
 * saving changed ones, raising JobChanged and showing notifications. The class is reached through
 * the lazily created Instance singleton.
 */
using BatMobile.Database.Accessors;
using BatMobile.Export.Jobs;
using BatMobile.Export.Options;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Services;
using BatMobile.Skeleton.Model;
using BatMobile.Synchronization.Services.Export;
using BatMobile.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Wording;

namespace BatMobile.Export
{
    /// <summary>
    /// Service responsible of fetching all pipelines and import any unexported data.
    /// </summary>
    public class ExportPipelinesFetchService
    {
        /// <summary>
        /// Polling interval given to the cron task; the same Id constant below is used both to
        /// start and to cancel that task.
        /// </summary>
        private const int Frequency = 120 * 1000;
        private const int NotificationDuration = 8 * 1000;
        public const string ExportPipelinesFetchId = "Fetch_ExportPipelines";

        private static volatile ExportPipelinesFetchService _instance;
        private static readonly object _instanceLock = new object();

        public event EventHandler<JobChangedEventArgs> JobChanged;

        private async Task FetchExportPipelinesAsync(CancellationToken token)
        {
            // Only jobs without a final status are polled; jobs with a final status stay in
            // storage untouched.
            var pendingJobs = (await ExportAccessor.GetAllExportJobsAsync())
                .Where(ej => !ej.ExportStatus.IsFinalStatus())
                .ToList();
            // Pipeline ids come from each job's ExportPipelineId tag; blank ids are dropped and
            // duplicates merged, so jobs sharing a pipeline fetch it once.
            var pendingPipelines = await ExportAccessor.GetExportPipelinesAsync(pendingJobs.Select(job => job.GetTagFromContainer(ExportTag.ExportPipelineId)).Distinct().Where(v=>!string.IsNullOrWhiteSpace(v)).ToList());

            // Jobs and pipelines share one ConcurrentQueue because several workers dequeue from it
            // at the same time.
            var fetchTasks = new ConcurrentQueue<DocumentBase>(pendingJobs.Concat<DocumentBase>(pendingPipelines));
            var workers = new List<Task>(5);

            // The loop bound is the list's Capacity, 5, so five workers start however many
            // documents are queued; with three documents, two workers exit at once.
            for (int i = 0; i < workers.Capacity; i++)
            {
                workers.Add(Task.Run(async () =>
                {
                    while (true)
                    {
                        // A worker ends when the queue is empty; nothing is re-queued, so each
                        // document is fetched at most once per run.
                        if (!fetchTasks.TryDequeue(out var currentDocument))
                        {
                            break;
                        }
                        if (currentDocument is ExportJob currentJob)
                        {
                            var fetchStatus = await FetchJobAsync(currentJob);

                            // A critical error on a job asks CronService to cancel the periodic
                            // task, but the workers already running keep draining this run's
                            // queue.
                            if (fetchStatus == HandleWebServiceStatus.CriticalError)
                            {
                                await CronService.Instance.CancelTaskAsync(ExportPipelinesFetchId);
                            }
                        }
                        else if (currentDocument is ExportPipeline currentPipeline)
                        {
                            await FetchPipelineAsync(currentPipeline);
                        }
                    }
                }));
            }
            await Task.WhenAll(workers).NoSync();
        }

        private async Task<HandleWebServiceStatus> FetchPipelineAsync(ExportPipeline pipeline)
        {
            ExportPipelinesService exportPipelinesService = new ExportPipelinesService();
            // The fetched pipeline is not saved; it only serves to warn the user when it lists no
            // jobs, and the method returns Success whatever the call's status.
            var updatedPipelineHandle = await WebServicesService.HandleWebServiceAsync(exportPipelinesService.GetPipelineAsync(pipeline.Id));
            var updatedPipeline = updatedPipelineHandle.Result;
            if (updatedPipelineHandle.Status == HandleWebServiceStatus.Success)
            {
                if (!updatedPipeline.Jobs.Any())
                {
                    await NotificationPopup.LaunchNewNotificationAsync($"{Business.noJobCreatedMessage} ({updatedPipeline.Name})", NotificationMode.Failure, NotificationDuration);
                }
            }
            return HandleWebServiceStatus.Success;
        }

        private async Task<HandleWebServiceStatus> FetchJobAsync(ExportJob job)
        {
            var exportJobsService = new ExportJobsService(job.GetTagFromContainer(ExportTag.ExportPipelineId));
            var updatedJobHandle = await WebServicesService.HandleWebServiceAsync(exportJobsService.GetJobAsync(job.Id), new HandleWebServiceOptions(false, false));
            var updatedJob = updatedJobHandle.Result;
            if (updatedJobHandle.Status == HandleWebServiceStatus.Success)
            {
                // The revision decides whether anything changed: an equal revision means no save,
                // no event and no notification.
                if (!string.Equals(updatedJob.Revision, job.Revision))
                {
                    await updatedJob.SaveForImport();
                    if (updatedJob.IsVisible)
                    {
                        // This is raised from a worker started with Task.Run, so handlers may run
                        // off the UI thread.
                        JobChanged?.Invoke(this, new JobChangedEventArgs(updatedJob));

                        if (updatedJob.ExportStatus == ExportStatus.Finished)
                        {
                            var jobContext = await updatedJob.GetJobMainContextAsync();

                            await NotificationPopup.LaunchNewNotificationAsync($"{Business.reportReady}\n{updatedJob.Name} ({jobContext} - {updatedJob.FileFormat.ValueToString()})", NotificationMode.Success, NotificationDuration, new NotificationOption(async () => await ExportSuccessOptionsHelper.LaunchSuccessOptionsProcessAsync(updatedJob)));
                        }
                    }
                }
            }
            else if (updatedJobHandle.Status == HandleWebServiceStatus.CriticalError)
            {
                // A critical error deletes the local job, so it is no longer polled.
                await job.DeleteLocalAsync();
            }

            return updatedJobHandle.Status;
        }
        public void Start()
        {
            // Nothing is scheduled when ReportsInboxHelper.CanExport is false; the start call is
            // not awaited.
            if (ReportsInboxHelper.CanExport)
            {
                _ = CronService.Instance.StartNewTaskAsync(new CronTask
                {
                    Id = ExportPipelinesFetchId,
                    Interval = Frequency,
                    Task = async token => await FetchExportPipelinesAsync(token)
                }, false);
            }
        }

        /// <summary>
        /// Gets the singleton instance of <see cref="ExportPipelinesFetchService"/>.
        /// </summary>
        public static ExportPipelinesFetchService Instance
        {
            get
            {
                // Double-checked locking: the volatile field is read without the lock, and
                // re-checked inside it so that two first callers create only one instance.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ExportPipelinesFetchService();
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
