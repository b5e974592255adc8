/*
 * Runs site synchronization for one page through a context object given to the constructor and
 * used by every method. Two mutex-guarded commands lead either to a pre-synchronization popup for
 * several sites or to a helper that synchronizes the context's own site. The running flag is set
 * by that helper's callback. Setting it passes the inverse to both navigation toggles, sets the
 * space-access checker mode and has the context refresh.
 */
using BatMobile.Services;
using BatMobile.Site;
using BatMobile.Site.Flags;
using SolbeRia.XForms.SDK.Utils;
using System;

namespace BatMobile.SkeletonImpl.Synchronization
{
    using BatMobile.Skeleton;
    using BatMobile.Skeleton.Authentication;
    using BatMobile.Skeleton.Save;
    using BatMobile.Skeleton.Spaces;
    using BatMobile.Skeleton.Synchronization;
    using BatMobile.Skeleton.Synchronization.PreSynchronization;
    using System.Threading.Tasks;

    public class SynchronizationManager : ObservableObject
    {
        private ISynchronizationContext _synchronizationContext;

        private bool _isSynchronizationRunning;
        public bool IsSynchronizationRunning
        {
            get => this._isSynchronizationRunning;

            // The context refresh runs last, after navigation and the checker already reflect the
            // new value. It needs the context the constructor sets.
            set
            {
                this._isSynchronizationRunning = value;
                AppViewModel.Instance.ToggleForwardNavigation(!value);
                AppViewModel.Instance.ToggleBackwardNavigation(!value);

                SpaceAccessForbiddenChecker.OnlyThrowsException = this._isSynchronizationRunning;

                this._synchronizationContext.RefreshAfterSynchronizationRunningChanged();
            }
        }

        /// <summary>
        /// The command for Synchronization.
        /// </summary>
        public MutexAsyncCommand SynchronizeSitesCommand { get; set; }

        /// <summary>
        /// The command for Synchronization of single site.
        /// </summary>
        public MutexAsyncCommand SynchronizeSiteCommand { get; set; }

        /// <summary>
        /// When the sites page using this manager was last left.
        /// </summary>
        public DateTime LastUseDate { get; private set; }

        /// <summary>
        /// Records now as the last use date.
        /// </summary>
        public Task UpdateLastUseDateAsync()
        {
            // Uses local time and completes synchronously, so the returned task is already
            // finished.
            LastUseDate = DateTime.Now;
            return Task.CompletedTask;
        }

        public SynchronizationManager(ISynchronizationContext synchronizationContext)
        {
            // The setter and both commands dereference the context, so a null one is rejected
            // here.
            if (synchronizationContext == null)
            {
                throw new ArgumentNullException("Synchronization context must be not null.");
            }

            this._synchronizationContext = synchronizationContext;

            // Demo sessions can never execute either command. Single-site sync also needs the
            // context to report that it can synchronize.
            this.SynchronizeSitesCommand = new MutexAsyncCommand(this.SynchronizeSitesAsync, () => !Skeleton.ApplicationServices.Session.IsDemoSession);
            this.SynchronizeSiteCommand = new MutexAsyncCommand(this.SynchronizeSingleSiteAsync, () => !Skeleton.ApplicationServices.Session.IsDemoSession && this._synchronizationContext.CanSynchronize());
        }

        private async Task SynchronizeSingleSiteAsync()
        {
            // A context that isn't single-site makes this command a silent no-op.
            if (this._synchronizationContext is ISingleSynchronizationContext singleContext)
            {
                await this.SynchronizeSiteAsync(singleContext.GetContextSite(), false);
            }
        }

        public async Task SynchronizeSitesAsync()
        {
            // Clears any running state first, which also re-enables navigation and refreshes the
            // context, before cancelling the fetch cycle.
            this.IsSynchronizationRunning = false;
            await FetchSitesSequencesService.Instance.CancelCurrentFetchCycleAsync();

            // Any status other than Success ends the method without a popup.
            HandleWebServiceStatus refreshStatus = await AuthenticationTokenRefresher.ExplicitRefreshAsync();
            if (refreshStatus == HandleWebServiceStatus.Success)
            {
                // Item ids are null when the context isn't a multiple-site context. IsLoading
                // stays true until LoadVMAsync fills the shown popup.
                PreSynchroViewModel preSynchroVM = new PreSynchroViewModel(this, (this._synchronizationContext as IMultipleSynchronizationContext)?.GetContextualItemIds())
                {
                    IsLoading = true
                };
                await DisplayPopupService.Instance.ShowPopupAsync(new PreSynchroPopup(preSynchroVM));
                await preSynchroVM.LoadVMAsync();
            }
        }

        public async Task SynchronizeSiteAsync(SiteModel site, bool forceSynchro = false)
        {
            // The helper gets the context's reload directly, so this path skips the cache flush in
            // GlobalReloadAsync below.
            await SingleSiteSynchronizationHelper.TrySynchroSiteAsync(site, (loading) => this.IsSynchronizationRunning = loading, this._synchronizationContext.GlobalReloadAsync, forceSynchro);
        }

        public async Task GlobalReloadAsync()
        {
            // Flushed before the reload, so the context reloads without the previously cached
            // serialized data.
            SerializationCache.Instance.Flush();
            await this._synchronizationContext.GlobalReloadAsync();
        }
    }
}
