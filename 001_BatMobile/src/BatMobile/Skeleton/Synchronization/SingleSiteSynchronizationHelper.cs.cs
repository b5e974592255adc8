/*
 * Runs a synchronization of one site from a page that supplies a loading callback and a refresh
 * callback. TrySynchroSiteAsync turns loading on, optionally asks the user to confirm and choose
 * parameters, refreshes the auth token and server state, and then calls SynchroSiteAsync.
 * SynchroSiteAsync wraps LaunchSynchroSiteAsync. It turns unexpected exceptions into a report
 * popup and a saved error, and it flushes the serialization cache on the way out.
 * LaunchSynchroSiteAsync syncs site metadata and runs a bulk read-write sync behind a progression
 * popup. It then either navigates back with the status or calls the page's refresh callback.
 */
using BatMobile.Services;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization.Progression;
using BatMobile.Skeleton.Synchronization.Report;
using BatMobile.Skeleton.Synchronization.Sites;
using BatMobile.Skeleton.Utils;
using BatMobile.Synchronization.SynchronizationHistory;
using SolbeRia.PCL.SDK.Authentication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Synchronization
{
    public static class SingleSiteSynchronizationHelper
    {
        /// <summary>
        /// Builds its result as a flag set: Success or Error from the bulk sync result, or Deleted
        /// if the site disappeared, with Unavailable added when the site is missing from the
        /// available project list. For example, a failed sync of a site that is no longer available
        /// returns Error | Unavailable.
        /// </summary>
        private static async Task<SingleSiteSynchroStatus> LaunchSynchroSiteAsync(Site.SiteModel site, SynchronizationParameters synchroParameters, Action<bool> setLoading, Func<Task> refreshAction)
        {
            SingleSiteSynchroStatus SynchroStatus = SingleSiteSynchroStatus.Success;
            //Synchronize sites meta
            await new SitesSynchronizer().SynchroSitesMetaAsync();
            // The site is read again after the meta sync, which may have removed it. A null site
            // skips the sync and yields Deleted.
            Site.SiteModel siteToSynchro = await Database.Accessors.SitesAccessor.GetSiteAsync(site.Id);
            Site.SiteModel siteSynchro;
            if (siteToSynchro != null)
            {
                // The view model covers only this site, and its items are computed before the
                // popup is pushed. The same instance is passed to the bulk sync, which works
                // through it while the popup shows it.
                var synchroProgressionViewModel = new SynchroProgressionViewModel(site.AsEnumerable());
                await synchroProgressionViewModel.ComputeAllItems();
                await DisplayPopupService.Instance.PushPopupAsync(new SynchroProgressionPopup(synchroProgressionViewModel));
                // A forced sync never opens the confirmation popup, so synchroParameters arrives
                // null here and falls back to default parameters.
                var result = await new SynchronizationServices(SynchronizationOptions.ReadWrite).TrySynchronizeBulkAsync(synchroProgressionViewModel, synchroParameters ?? new SynchronizationParameters());
                if (result)
                    SynchroStatus = SingleSiteSynchroStatus.Success;
                else
                    SynchroStatus = SingleSiteSynchroStatus.Error;
                SegmentAnalyticsService.TrackSynchro(true, SynchroStatus.HasFlag(SingleSiteSynchroStatus.Success));
            }
            else
            {
                SynchroStatus = SingleSiteSynchroStatus.Deleted;
            }
            // Loading is switched off before the availability check, so it is already off when the
            // navigation or refresh runs.
            setLoading(false);
            // This list is separate from GetSiteAsync above: a site that still exists can be
            // absent here, which takes the Unavailable path.
            siteSynchro = (await Database.Accessors.SitesAccessor.GetProjectListAvailableAsync()).FirstOrDefault(s => s.Id.Equals(site.Id));
            if (siteSynchro == null)
            {
                // Status is a flag set, so Unavailable is added on top of Success, Error or
                // Deleted, and the caller that is navigated back to receives the combination.
                SynchroStatus |= SingleSiteSynchroStatus.Unavailable;
                // On this path refreshAction is not called; the page is left with the site and the
                // combined status instead.
                await AppViewModel.Instance.NavigateBackAsync(new SingleSiteSynchroParameter(site, SynchroStatus));
            }
            else
                await refreshAction();
            return SynchroStatus;
        }

        private static async Task SynchroSiteAsync(Site.SiteModel site, SynchronizationParameters synchroParameters, Action<bool> setLoading, Func<Task> refreshAction, bool forceSynchro = false)
        {
            Exception synchroException = null;

            SingleSiteSynchroStatus SynchroStatus = SingleSiteSynchroStatus.Success;

            try
            {
                try
                {
                    SynchroStatus = await LaunchSynchroSiteAsync(site, synchroParameters, setLoading, refreshAction);
                }
                catch (SpaceAccessForbiddenException)
                {
                    setLoading(false);
                    return;
                }
                catch (Exception e)
                {
                    // Other exceptions are kept so the report popup and error saving run after the
                    // catch blocks, still inside the try that guarantees the flush.
                    synchroException = e;
                }

                if (synchroException != null)
                {
                    // popup
                    var report = new SynchroReportViewModel(synchroException, new List<SiteSynchronizationResult>());
                    await DisplayPopupService.Instance.ShowPopupAsync(new SynchroReportPopup(report));
                    await SynchronizationErrorManager.SaveExceptions(synchroException, null);
                    setLoading(false);
                }
            }
            finally
            {
                // Runs on every exit from the outer try, including the early return above and the
                // error path.
                SerializationCache.Instance.Flush();
            }
        }

        /// <summary>
        /// With forceSynchro set to true, the confirmation popup is skipped and default sync
        /// parameters are used.
        /// </summary>
        public static async Task TrySynchroSiteAsync(Site.SiteModel site, Action<bool> setLoading, Func<Task> refreshAction, bool forceSynchro = false)
        {
            var wantToSynchro = true;
            SynchronizationParameters synchroParameters = null;
            setLoading(true);
            if (!forceSynchro)
            {
                var synchroConfirmationPopup = new SingleSynchroConfirmationPopup();
                (wantToSynchro, synchroParameters) = await synchroConfirmationPopup.LaunchConfirmationProcessAsync();
            }
            if (wantToSynchro)
            {
                // If the token refresh does not return Success, or the user declines, nothing is
                // synced and only loading is cleared at the end.
                var refreshStatus = await AuthenticationTokenRefresher.ExplicitRefreshAsync();
                if (refreshStatus == HandleWebServiceStatus.Success)
                {
                    // The server state is updated with the freshly refreshed access token and the
                    // session's space before the sync starts.
                    await ServerStateServices.Instance.UpdateServerStateAsync(OAuth2Service.Instance.Tokens.AccessToken, ApplicationServices.Session.Space.SourceId);
                    await SynchroSiteAsync(site, synchroParameters, setLoading, refreshAction, forceSynchro);
                }
            }
            setLoading(false);
        }
    }
}
