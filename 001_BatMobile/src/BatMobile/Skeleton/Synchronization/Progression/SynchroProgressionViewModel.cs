/*
 * Tracks a synchronization run for the UI: one global data group plus per-site groups, with sites
 * split into completed and in-error groups between tries. One cancellation token source is shared
 * with the sync code through GetCancellationToken and IsSynchroStopped, and the stop command
 * cancels it. CreateNextTry regroups the sites, resets failed ones to waiting, and rebuilds
 * AllItems through ComputeAllItems. Only then does it advance the try counter and raise
 * CurrentTryChanged.
 */
using BatMobile.Site;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Synchronization.Progression
{
    public class SynchroProgressionViewModel : ObservableObject
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so after a stop every token handed
        /// out stays cancelled.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Zero-based count of retries; the title shows it plus one.
        /// </summary>
        private int _currentTry = 0;
        private bool _preparingNewTry = false;
        private bool _stopping = false;

        public event EventHandler CurrentTryChanged;

        public string GlobalTitle => Wording.Skeleton.synchronization;
        /// <summary>
        /// Empty on the first try; after one CreateNextTry _currentTry is 1, so the suffix reads
        /// with number 2.
        /// </summary>
        public string GlobalTitleAux => _currentTry == 0 ? string.Empty : $"({Wording.Skeleton.synchroTryCount} {Wording.Skeleton.number}{_currentTry + 1})";

        /// <summary>
        /// Has no setter, so both flag setters raise its change notification themselves.
        /// </summary>
        public bool GlobalLoading => (PreparingNewTry || Stopping);
        public bool PreparingNewTry
        {
            get { return _preparingNewTry; }
            set
            {
                _preparingNewTry = value;
                OnPropertyChanged(nameof(PreparingNewTry));
                OnPropertyChanged(nameof(GlobalLoading));
            }
        }
        public bool Stopping
        {
            get { return _stopping; }
            set
            {
                _stopping = value;
                OnPropertyChanged(nameof(Stopping));
                OnPropertyChanged(nameof(GlobalLoading));
            }
        }

        public SynchroGlobalItemsGroup GlobalItems { get; set; }
        public SynchroSiteItemsGroup Sites { get; set; }
        public SynchroSiteItemsGroup CompletedSites { get; set; }
        public SynchroSiteItemsGroup InErrorSites { get; set; }
        public ObservableCollectionExtended<IEnumerable<SynchroItemProgressionViewModel>> AllItems { get; set; }

        public Command StopSynchroCommand { get; set; }

        public SynchroProgressionViewModel(IEnumerable<SiteModel> sites)
        {
            _cancellationTokenSource = new CancellationTokenSource();

            GlobalItems = new SynchroGlobalItemsGroup(Wording.Skeleton.synchroTitleGlobalData)
            {
                new SynchroItemProgressionViewModel(Wording.Business.referentiel, SynchroItemType.Referentiel)
            };

            // Site view models are built once here; CreateNextTry compares failed sites against
            // these same items.
            this.Sites = new SynchroSiteItemsGroup(sites.Select(s => new SiteSynchroProgressionViewModel(s)), Wording.Business.sites);

            CompletedSites = new SynchroSiteItemsGroup(Wording.Skeleton.synchroTitleSynchronized);
            InErrorSites = new SynchroSiteItemsGroup(Wording.Skeleton.synchroTitleError);
            AllItems = new ObservableCollectionExtended<IEnumerable<SynchroItemProgressionViewModel>>();

            StopSynchroCommand = new Command(StopSynchro);
        }

        private void StopSynchro()
        {
            // Setting the flag first shows the global loader before the sync code sees the
            // cancellation.
            Stopping = true;
            _cancellationTokenSource.Cancel();
        }

        public async Task ComputeAllItems()
        {
            AllItems.Clear();

            await Task.Delay(50); // Very important.
                                  // I don't know why, but refresh fails if Clear and AddRange follows too closely.
                                  // Shows and indef loader until next computation.

            var toAdd = new List<IEnumerable<SynchroItemProgressionViewModel>>() { GlobalItems };

            // The full site list shows only while no site has failed; after failures the error and
            // completed groups take its place, after the global group.
            if (Sites.Any() && !InErrorSites.Any())
                toAdd.Add(Sites);

            if (InErrorSites.Any())
                toAdd.Add(InErrorSites);

            if (CompletedSites.Any())
                toAdd.Add(CompletedSites);

            AllItems.AddRange(toAdd);
        }

        public CancellationToken GetCancellationToken() => _cancellationTokenSource.Token;

        public bool IsSynchroStopped() => _cancellationTokenSource.IsCancellationRequested;

        public async Task CreateNextTry(IEnumerable<SiteSynchroProgressionViewModel> inErrorSites)
        {
            // Except uses the site view models' equality, so only passed sites matching items in
            // Sites are left out of the completed list.
            var completedSites = this.Sites.Except(inErrorSites).ToList();

            CompletedSites.Clear();
            CompletedSites.AddRange(completedSites);

            InErrorSites.Clear();
            InErrorSites.AddRange(inErrorSites);

            // Completed sites keep their final state; only failed sites are reset for the next
            // try.
            foreach (var site in InErrorSites)
            {
                site.ProgressionState = SynchroItemProgressionState.WaitingToStart;
            }

            // The counter and event change only after the list is rebuilt, so listeners see the
            // new grouping.
            await ComputeAllItems();

            _currentTry++;
            OnPropertyChanged(nameof(GlobalTitleAux));
            CurrentTryChanged?.Invoke(this, null);
        }
    }
}
