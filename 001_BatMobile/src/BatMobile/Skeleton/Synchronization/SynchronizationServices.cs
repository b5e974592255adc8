/*
 * Runs a bulk synchronization in up to three tries. Each try runs inside a background-mode task
 * and first performs the global steps: licences, users, referentiel and favourite sites. It then
 * purges sites that are not among the affected elements and synchronizes the remaining sites in
 * parallel. Results are kept on the instance between tries, so every later try only handles sites
 * that have no successful result yet. A report popup is shown on success, on the last try, or when
 * the run is stopped. Because the results and the try counter live on the instance, reusing it
 * carries earlier state forward.
 */
using BatMobile.Database.Accessors;
using BatMobile.Licenses;
using FavoriteChantiersSynchronizer = BatMobile.Sites.Favorite.FavoriteChantiersSynchronizer;
using BatMobile.Site;
using BatMobile.Skeleton.Synchronization.Report;
using BatMobile.Skeleton.Synchronization.Sites;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization.Progression;
using BatMobile.Skeleton.Synchronization.Referentiel;
using BatMobile.Skeleton.Synchronization.Users;
using BatMobile.Skeleton.Users;
using BatMobile.Structure.Models;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Utils;
using BatMobile.SDK.Utils;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using BatMobile.CouchDB.Exceptions;
using System;
using BatMobile.SkeletonImpl.Authentication;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Users;
using BatMobile.Synchronization.SynchronizationHistory;
using System.Net.Http;
using BatMobile.Services;


namespace BatMobile.Skeleton.Synchronization
{
    public class SynchronizationServices
    {
        /// <summary>
        /// Accumulates results across tries; a successful entry here is what excludes a site from
        /// later tries and what the final boolean is judged on.
        /// </summary>
        private List<SiteSynchronizationResult> _results = new List<SiteSynchronizationResult>();
        private SynchronizationOptions _options;
        private static readonly int _synchronizationMaxtry = 3;
        /// <summary>
        /// Incremented at the start of every TrySynchronizeBulkAsync call; nothing in this class
        /// resets it.
        /// </summary>
        private int _currentSynchronizationTry = 0;

        public SynchronizationServices(SynchronizationOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// The global steps run one after another before any site, and nothing here catches their
        /// exceptions, so one failure aborts the whole try. First throws if no global item has the
        /// Referentiel type.
        /// </summary>
        private async Task<IEnumerable<SiteSynchronizationResult>> SynchronizeBulkAsync(IEnumerable<SiteSynchroProgressionViewModel> siteSynchroProgressionVMs, IEnumerable<SynchroItemProgressionViewModel> synchroItemsProgressionVMs, SynchronizationParameters synchroParameters, CancellationToken token)
        {
            var output = new ConcurrentQueue<SiteSynchronizationResult>();

            // SynchroItemProgression Referentiel
            SynchroItemProgressionViewModel referentielProgressionVM = synchroItemsProgressionVMs.First(siteVM => siteVM.Type == SynchroItemType.Referentiel);
            // Set to Completed only after all five global steps finish; if one throws, the item
            // stays InProgress.
            referentielProgressionVM.ProgressionState = SynchroItemProgressionState.InProgress;

            // Synchronisation des licences
            await new LicensesService().RetrieveLicensesAsync().NoSync();
            await new ObvobexLicensesService().RetrieveLicensesAsync().NoSync();
            // Synchronisation des users
            await new UsersSynchronizer().SynchronizeAsync().NoSync();
            // Synchronisation du référentiel
            await new ReferentielSynchronizer().SynchronizeAsync().NoSync();
            // Synchronisation des données d'entrée de chantier
            await new BatMobile.Sites.Favorite.FavoriteChantiersSynchronizer().SynchronizeAsync().NoSync();

            // Finalisation Progression Referentiel synchro
            referentielProgressionVM.ProgressionState = SynchroItemProgressionState.Completed;

            // Construction de la liste des chantiers à synchroniser
            var sites = (await SitesAccessor.GetSitesAsync().NoSync()).ToList();

            // Purge des chantiers irréguliers
            await SitesStructureManager.LocalInstance.InitializeAsync(true);
            var affectedElements = await SitesStructureManager.LocalInstance.GetAffectedElementsOnlyAsync(sites).NoSync();
            // Sites not returned as affected elements count as irregular and are handed to the
            // purge.
            var irregularElements = sites.Except(affectedElements.Cast<Site.SiteModel>()).ToList();
            var purgedSites = await SitesSynchronizer.PurgeSitesAsync(irregularElements).NoSync();
            // Only sites the purge actually reports back are dropped; irregular sites it does not
            // return stay in the list.
            sites.RemoveAll(site => purgedSites.Contains(site));

            ConcurrentQueue<(SiteModel, SiteSynchroProgressionViewModel)> chantiersQueue = new ConcurrentQueue<(SiteModel, SiteSynchroProgressionViewModel)>();
            // Sites are queued in name order, and a site with no matching progression view model
            // is skipped entirely, producing no result.
            foreach (SiteModel site in sites.OrderBy(s => s.SiteInfos.Name).ToList())
            {
                SiteSynchroProgressionViewModel? siteProgressionVM = siteSynchroProgressionVMs.FirstOrDefault(siteVM => siteVM.SiteId.Equals(site.Id));
                if(siteProgressionVM != null)
                {
                    chantiersQueue.Enqueue((site, siteProgressionVM));
                }
            }

            // The capacity (6) doubles as the worker count. Each worker drains the shared queue
            // with TryDequeue, so every site is handled by exactly one worker.
            var workers = new List<Task>(6);
            for (int i = 0; i < workers.Capacity; i++)
            {
                workers.Add(
                    Task.Run(async () =>
                    {
                        while (chantiersQueue.TryDequeue(out (SiteModel site, SiteSynchroProgressionViewModel siteProgressionVM) data))
                        {
                            // Cancellation is checked before each site, so sites still queued get
                            // a cancellation result instead of vanishing from the output.
                            if (token.IsCancellationRequested)
                            {
                                output.Enqueue(SiteSynchronizationResult.BuildCancellation(data.site));
                            }
                            else
                            {
                                output.Enqueue(await new SiteSynchronizer(data.siteProgressionVM, _options).SynchronizeSiteAsync(data.site, synchroParameters, token).NoSync());
                            }
                        }
                    })
                );
            }
            // An exception thrown inside any worker is rethrown here once all workers have
            // finished.
            await Task.WhenAll(workers).NoSync();

            // The order follows completion order, not the name order of the queue.
            return output;
        }

        /// <summary>
        /// Returns true only when no generic exception occurred and every accumulated result is
        /// successful.
        /// </summary>
        public async Task<bool> TrySynchronizeBulkAsync(SynchroProgressionViewModel synchroProgressionVM, SynchronizationParameters synchroParameters)
        {
            // On the first call _results is empty, so every site is included; later calls skip
            // sites that already succeeded.
            var toBeSynchronized = synchroProgressionVM.Sites.Where(pvm =>
                                                                        !_results.Any(r => r.IsSuccessfull() && r.Chantier.Id.Equals(pvm.SiteId))
                                                                    ).ToList();

            _currentSynchronizationTry++;

            var results = new List<SiteSynchronizationResult>();
            var BackgroundTaskFactory = DependencyService.Get<IBackgroundTask>(DependencyFetchTarget.GlobalInstance);
            var token = synchroProgressionVM.GetCancellationToken();
            Exception? genericException = null;

            await BackgroundTaskFactory.RunCodeInBackgroundMode(async () =>
            {
                try
                {
                    results.AddRange(await SynchronizeBulkAsync(toBeSynchronized, synchroProgressionVM.GlobalItems, synchroParameters, token).NoSync());
                    var toAdd = new List<SiteSynchronizationResult>(results);
                    // Before the last try only successes are kept, so failed sites are retried. On
                    // try 3 (3 is not < 3), failures are kept as well.
                    if (_currentSynchronizationTry < _synchronizationMaxtry)
                    {
                        toAdd.Clear();
                        toAdd.AddRange(results.Where(r => r.IsSuccessfull()));
                    }
                    _results.AddRange(toAdd);
                }
                catch (ApiException ae) when (ae.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    throw;
                }
                catch (Exception e)
                {
                    genericException = e;
                }
            });

            // A forbidden space, whether thrown globally or reported by a site, logs out and
            // throws without showing the report.
            if(genericException is SpaceAccessForbiddenException || results.Any(r => r.Exception is SpaceAccessForbiddenException))
            {
                await SessionManager.LogoutFromUnavaibleCurrentSpaceAsync();
                throw new SpaceAccessForbiddenException();
            }

            var success = results.All(r => r.IsSuccessfull()) && genericException == null;

            if ((success || _currentSynchronizationTry >= _synchronizationMaxtry) || synchroProgressionVM.IsSynchroStopped()) // Affichage du rapport de synchro si: retry impossible OU erreur/annulation volontaire OU succès Total
            {
                // When the report comes before the last try, this try's failures are not yet in
                // _results; they are added here so the report shows them. On the last try they
                // were already added above.
                if (_currentSynchronizationTry < _synchronizationMaxtry)
                {
                    _results.AddRange(results.Where(r => !r.IsSuccessfull()));
                }
                await DisplayPopupService.Instance.ShowPopupAsync(new SynchroReportPopup(new SynchroReportViewModel(genericException, _results)));
                // Only this try's failures are saved, together with any generic exception.
                await SynchronizationErrorManager.SaveExceptions(genericException, results.Where(result => !result.IsSuccessfull()).ToList());
                return genericException == null && _results.All(r => r.IsSuccessfull());
            }
            else
            {
                // The flag stays raised during the 5-second pause before the retry.
                synchroProgressionVM.PreparingNewTry = true;
                await Task.Delay(5000);
                synchroProgressionVM.PreparingNewTry = false;
                // Construction des SynchroProgressionViewModel concernées par le retry à partir des chantiers en erreur
                List<SiteSynchroProgressionViewModel> inErrorSites = synchroProgressionVM.Sites.Where(pvm =>
                                                                                                        !_results.Any(r => r.IsSuccessfull() && r.Chantier.Id.Equals(pvm.SiteId))
                                                                                                    ).ToList();
                await synchroProgressionVM.CreateNextTry(inErrorSites);
                // Recursion is bounded: the counter rises on each call, and the third call always
                // takes the report branch.
                return await TrySynchronizeBulkAsync(synchroProgressionVM, synchroParameters);
            }
        }
    }
}
