/*
 * Periodically refreshes the sync flags of a set of sites by asking the server for documents newer
 * than each site's locally stored sequence. `LaunchNewFetchSitesSequencesCycleAsync` registers a
 * repeating `CronService` task under a fixed id. Each run shares the site ids among six worker
 * tasks that pull from one queue. For each site, a successful web call sets or clears that
 * ancestor's to-be-pulled flag and then asks the container to refresh the site's status. A
 * critical error on any site cancels the scheduled task through the same id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.Skeleton.Save;
using BatMobile.SDK;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Synchronization;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Flags
{
    public class FetchSitesSequencesService
    {
        #region Constants

        /// <summary>
        /// Both starting and cancelling go through this id, so `CancelCurrentFetchCycleAsync`
        /// targets the task that `LaunchNewFetchSitesSequencesCycleAsync` registered.
        /// </summary>
        private const string FetchSitesSequencesTaskId = "Fetch_SitesSequences";

        /// <summary>
        /// 5 * 1000 * 60 = 300000, passed as the `CronTask` interval between runs.
        /// </summary>
        private const int Frequency = 5 * 1000 * 60;

        #endregion

        #region Private Variables

        private static object _instanceLock = new object();

        /// <summary>
        /// Volatile so the unlocked null check in `Instance` sees a fully constructed object once
        /// it has been published.
        /// </summary>
        private static volatile FetchSitesSequencesService _instance;

        #endregion

        #region Constructors

        public FetchSitesSequencesService()
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// If the token is already cancelled, this returns `Error` without a network call, so the
        /// workers drain the rest of the queue quickly.
        /// </summary>
        private async Task<HandleWebServiceStatus> UpdateSiteFromSequences(string siteId, IFetchable container, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return HandleWebServiceStatus.Error;
            }

            var seqHelper = await SerializedSynchroSequences.GetInstanceAsync().NoSync();
            // The stored sequence is the starting point of the request, so only documents after it
            // are returned.
            var localSeq = seqHelper.GetSequence(siteId);
            var siteService = new SiteService(siteId);
            var rowsHandle = await WebServicesService.HandleWebServiceAsync(siteService.GetDocumentsAsync(fromSequence: localSeq, cancellationToken: token), new HandleWebServiceOptions(false, false));
            var rows = rowsHandle.Result;

            if (rowsHandle.Status == HandleWebServiceStatus.Success)
            {
                
                // This runs only on `Success`. Rows whose last sequence is at or past the local
                // one set `ToBePulled`, and an empty result clears it. For example, local 40 with
                // rows ending at 45 sets the flag. Other statuses leave the flags as they are and
                // are simply returned.
                await LocalAncestorSynchronizationStateHelper.UpdateStateAsync(siteId, rows.Any() && rows.GetLastSeq() >= localSeq);
                await container.UpdateSiteStatusAsync(siteId);
            }

            return rowsHandle.Status;
        }

        private async Task FetchSitesSequencesAsync(IEnumerable<string> siteIds, IFetchable container, CancellationToken token)
        {
            if (siteIds.Any())
            {
                // The capacity (6) also sets the number of workers started in the loop below.
                var workers = new List<Task>(6);
                // The concurrent queue lets the workers share the sites so that no site is
                // dequeued twice in one run.
                var sitesQueue = new ConcurrentQueue<string>(siteIds);

                try
                {
                    for (var i = 0; i < workers.Capacity; i++)
                    {
                        workers.Add(Task.Run(async () =>
                        {
                            while (sitesQueue.TryDequeue(out var current))
                            {
                                var handleStatus = await UpdateSiteFromSequences(current, container, token).NoSync();

                                // A critical error stops the whole scheduled task by its id, not
                                // just this site.
                                if (handleStatus == HandleWebServiceStatus.CriticalError)
                                {
                                    await CancelCurrentFetchCycleAsync();
                                }
                            }
                        }, token));
                    }

                    // Any exception from the workers, including cancellation, is caught and
                    // dropped below, so it never reaches the cron task.
                    await Task.WhenAll(workers).NoSync();
                }
                catch (Exception)
                {
                }
            }
        }

        public async Task CancelCurrentFetchCycleAsync()
        {
            await CronService.Instance.CancelTaskAsync(FetchSitesSequencesTaskId);
        }

        /// <summary>
        /// `siteIds` and `container` are captured once and reused on every run, so the same
        /// sequence is enumerated again each cycle. `waitingFirst` is handed straight to
        /// `CronService`.
        /// </summary>
        public async Task LaunchNewFetchSitesSequencesCycleAsync(IEnumerable<string> siteIds, IFetchable container, bool waitingFirst = false)
            => await CronService.Instance.StartNewTaskAsync(
                new CronTask
                {
                    Id = FetchSitesSequencesTaskId,
                    Interval = Frequency,
                    Task = async token => { await FetchSitesSequencesAsync(siteIds, container, token).NoSync(); }
                },
                waitingFirst);

        #endregion

        #region Public Properties

        public static FetchSitesSequencesService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new FetchSitesSequencesService();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion
    }
}
