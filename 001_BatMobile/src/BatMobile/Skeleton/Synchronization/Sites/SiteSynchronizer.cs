/*
 * Synchronizes one site with the server. SynchronizeSiteAsync first sends pending local changes,
 * then pulls the changes made since the stored sequence, including GED documents. Next it removes
 * or purges local data, migrates the site, can download plan images, and finally records the
 * site's new synchronization state. Two shared objects carry state across the steps and across
 * sites: SerializedSiteStates, keyed by site id, and SerializedSynchroSequences, keyed by site id
 * or GED relative URL. Progress goes to a view model, and a failure is returned inside a
 * SiteSynchronizationResult rather than thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.CouchDB.Attachments;
using BatMobile.CouchDB.Document;
using BatMobile.Database.Accessors;
using BatMobile.Database.Migration;
using BatMobile.Services;
using BatMobile.Site;
using BatMobile.Site.Clients.SharedAreas;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Flags;
using BatMobile.Site.GED.Docs;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Skeleton.Synchronization.Progression;
using BatMobile.Skeleton.Synchronization.Sites.Appointments;
using BatMobile.Skeleton.Synchronization.Sites.Audit;
using BatMobile.Skeleton.Synchronization.Sites.Elements;
using BatMobile.Skeleton.Synchronization.Sites.Minutes;
using BatMobile.Skeleton.Synchronization.Sites.Plans;
using BatMobile.Skeleton.Users;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.Synchronization.Sites
{
    /// <summary>
    /// Each instance reports to one progression view model and applies one SynchronizationOptions
    /// value to every site it synchronizes.
    /// </summary>
    public class SiteSynchronizer
    {
        /// <summary>
        /// Sets the direction of the exchange: ReadWrite allows both commit and update, WriteOnly
        /// allows only commit, ReadOnly allows only update, and any other value allows neither.
        /// </summary>
        SynchronizationOptions _options;
        /// <summary>
        /// SynchronizeSiteAsync moves this view model's state to InProgress, then to Completed or
        /// InError.
        /// </summary>
        SiteSynchroProgressionViewModel _siteProgressionVM;

        public SiteSynchronizer(SiteSynchroProgressionViewModel siteProgressionVM, SynchronizationOptions options)
        {
            _siteProgressionVM = siteProgressionVM;
            _options = options;
        }

        /// <summary>
        /// Returns true only for ReadWrite or WriteOnly; the result depends on the options alone.
        /// </summary>
        bool CanCommitSite(SiteModel chantier, SerializedSiteStates sitesStateHelper)
        {
            return _options.Equals(SynchronizationOptions.ReadWrite) || _options.Equals(SynchronizationOptions.WriteOnly);
        }

        /// <summary>
        /// Update needs a reading option and a site that is neither disabled nor archived; for
        /// example, ReadOnly with an archived site gives false, and WriteOnly gives false before
        /// the site is looked at.
        /// </summary>
        bool CanUpdateSite(SiteModel chantier)
        {
            bool options = _options.Equals(SynchronizationOptions.ReadWrite) || _options.Equals(SynchronizationOptions.ReadOnly);
            if (options)
            {
                return !chantier.IsDisabled && !chantier.IsArchived();
            }
            else return options;
            
        }

        /// <summary>
        /// Loads every local document of the listed kinds for the site, in this order, and keeps
        /// only those flagged ToUpdate or ToRemove; CommitDocumentsAsync later walks them in the
        /// same order.
        /// </summary>
        async Task<IEnumerable<ISynchronizable>> GetCommitableDocumentsAsync(SiteModel site)
        {
            var docs = new List<ISynchronizable>();
            docs.AddRange(await ReservesAccessor.GetPoisBySiteAsync(site).NoSync());
            docs.AddRange(await GrillesAccessor.GetGrillesChantierBySiteAsync(site).NoSync());
            docs.AddRange(await GrillesAccessor.GetPiecesChantierBySiteAsync(site).NoSync());
            docs.AddRange(await GrillesAccessor.GetCommentsPointControleChantierBySiteAsync(site).NoSync());
            docs.AddRange(await ReservesAccessor.GetCommentsBySiteAsync(site).NoSync());
            docs.AddRange(await ReservesAccessor.GetAppointmentsBySiteAsync(site).NoSync());
            docs.AddRange(await ReservesAccessor.GetClientReservesBySiteAsync(site).NoSync());
            docs.AddRange(await ReservesAccessor.GetSubcontractorReservesBySiteAsync(site).NoSync());

            // Distinct drops entries that compare equal, so a document returned by two accessors
            // is committed once; ToList runs the filter a single time.
            return docs.Where(d => d.ActionFlag == ActionFlag.ToUpdate || d.ActionFlag == ActionFlag.ToRemove).Distinct().ToList();
        }

        /// <summary>
        /// Turns a pending state into its final one: ToBeArchived becomes Archived, ToBeTrashed
        /// becomes Trashed, and any other state becomes Synchronized.
        /// </summary>
        async Task UpdateSiteStateAsync(SiteModel chantier, SerializedSiteStates sitesStateHelper)
        {
            var synchroState = sitesStateHelper.GetState(chantier.Id);
            if (synchroState == SynchronizationState.ToBeArchived)
            {                
                sitesStateHelper.SetState(chantier.Id, SynchronizationState.Archived);
            }
            else if(synchroState == SynchronizationState.ToBeTrashed)
            {
                sitesStateHelper.SetState(chantier.Id, SynchronizationState.Trashed);
            }
            else
            {
                sitesStateHelper.SetState(chantier.Id, SynchronizationState.Synchronized);
            }

            // Records the running application version (Xamarin.Essentials VersionTracking) as the
            // version of this site's last synchronization, before the shared states object is
            // saved.
            sitesStateHelper.SetLastSynchroVersion(chantier.Id, Xamarin.Essentials.VersionTracking.CurrentVersion);
            await GenericSaver.SaveForImport(sitesStateHelper, null).NoSync();
        }

        /// <summary>
        /// Deletes local documents that the server no longer lists. For example, local ids {a, b,
        /// c}, site rows {a} and GED rows {c} leave b to be purged, together with its cached
        /// attachment files.
        /// </summary>
        async Task PurgeSiteDataAsync(SiteModel chantier)
        {
            var seqHelper = await SerializedSynchroSequences.GetInstanceAsync().NoSync();
            var siteService = new SiteService(chantier.Id);

            // Requests from sequence 0 instead of the stored one, so the result can be compared
            // with every locally synchronized id.
            var rows = await siteService.GetDocumentsAsync(false, 0, false).NoSync();

            var gedsService = new GedsService(chantier.Id);

            var gedRows = await gedsService.GetDocumentsAsync(false, 0, false).NoSync();

            var remoteDocIds = new HashSet<string>(await SitesAccessor.GetSiteSynchronizedDataIds(chantier.Id).NoSync());
            var remoteDocIdsFromServer = rows.Select(r => r.Id);
            var remoteGedDocIdsFromServer = gedRows.Select(r => r.Id);

            // Only ids found in neither server listing remain; an id present in either one is
            // kept.
            var idsToBePurged = remoteDocIds.Except(remoteDocIdsFromServer).Except(remoteGedDocIdsFromServer).ToList();

            if(idsToBePurged.Any())
            {
                try
                {
                    // The attachment keys are looked up while the documents still exist, before
                    // the rows are deleted below, and a failure in this cache cleanup does not
                    // stop that deletion.
                    var attachments = await AttachmentsAccessor.GetDocsAttachmentsAsync(idsToBePurged).NoSync();

                    foreach (var attachment in attachments)
                    {
                        await ResourceBringerService.Instance.DeleteFileFromCacheAllFormatsAsync(attachment);
                    }
                }
                catch(Exception e)
                {
                    // FAIL SILENTLY
                }

                await SitesAccessor.DeleteSiteDataMany(idsToBePurged).NoSync();
            }
        }

        /// <summary>
        /// Removes everything the device holds for a site: cached attachments (errors ignored),
        /// metadata, data, its sequence and its state. The sequence and state objects are then
        /// saved together in one bulk call.
        /// </summary>
        public static async Task DeleteFullSiteAsync(SiteModel chantier)
        {
            try
            {
                await ResourceBringerService.Instance.DeleteSiteAttachmentsAsync(chantier.Id);
            }
            catch(Exception e)
            {

            }
            await SitesAccessor.DeleteSiteMetaAsync(chantier.Id).NoSync();
            await SitesAccessor.DeleteSiteDataAsync(chantier.Id).NoSync();
            var seqHelper = await SerializedSynchroSequences.GetInstanceAsync().NoSync();
            seqHelper.RemoveSequence(chantier.Id);

            var sitesStateHelper = await SerializedSiteStates.GetInstanceAsync().NoSync();
            sitesStateHelper.ResetState(chantier.Id);

            await GenericSaver.SaveOrUpdateBulkForImport(new List<ISavable>() { seqHelper, sitesStateHelper }).NoSync();
        }


        /// <summary>
        /// Removes cached attachments, data and the stored sequence, but keeps the site metadata
        /// and its state entry, so UpdateSiteStateAsync can still turn ToBeArchived or ToBeTrashed
        /// into Archived or Trashed.
        /// </summary>
        public static async Task DeleteSiteDataAsync(SiteModel chantier)
        {
            try
            {
                await ResourceBringerService.Instance.DeleteSiteAttachmentsAsync(chantier.Id);
            }
            catch (Exception e)
            {

            }
            await SitesAccessor.DeleteSiteDataAsync(chantier.Id).NoSync();
            var seqHelper = await SerializedSynchroSequences.GetInstanceAsync().NoSync();
            seqHelper.RemoveSequence(chantier.Id);
            await seqHelper.Save().NoSync();
        }

        /// <summary>
        /// Cette fonction lance la synchronisation du chantier.
        /// </summary>
        public async Task<SiteSynchronizationResult> SynchronizeSiteAsync(SiteModel chantier, SynchronizationParameters synchroParameters, CancellationToken token)
        {
            // Declared outside the try so that an error result still carries any plan results
            // gathered before the failure.
            var planResults = new List<PlanSynchronizationResult>();

            try
            {
                _siteProgressionVM.ProgressionState = SynchroItemProgressionState.InProgress;

                var sitesStateHelper = await SerializedSiteStates.GetInstanceAsync().NoSync();

                var seqHelper = await SerializedSynchroSequences.GetInstanceAsync().NoSync();

                // Runs before any document is committed or pulled.
                await new RemoteChantierInfosSynchronizer().ComputeCloudNumerotationAsync(chantier).NoSync();

                if (CanCommitSite(chantier, sitesStateHelper))
                {
                    //On sauvegarde le chantier avant de commencer la synchronisation pour ne pas perdre les infos liées au chantier
                    await CommitDocumentsAsync(await GetCommitableDocumentsAsync(chantier).NoSync(), chantier.Id).NoSync();
                }

                // These two calls bracket the update step: the first runs after the commit step
                // and the second after the update step, whether or not CanUpdateSite allowed the
                // update.
                await LocalAncestorSynchronizationStateHelper.UpdateStateAsync(chantier.Id, null, false);

                if (CanUpdateSite(chantier))
                {
                    await UpdateSiteAsync(chantier, seqHelper).NoSync();
                }

                await LocalAncestorSynchronizationStateHelper.UpdateStateAsync(chantier.Id, false, null);

                // The state is read after the update; a site still pending archive or trash loses
                // its local data instead of being purged, and its state changes only in
                // UpdateSiteStateAsync.
                var currentState = sitesStateHelper.GetState(chantier.Id);
                if (currentState == SynchronizationState.ToBeArchived ||
                    currentState == SynchronizationState.ToBeTrashed)
                {
                    await DeleteSiteDataAsync(chantier).NoSync();
                }
                else
                {
                    await PurgeSiteDataAsync(chantier).NoSync();
                }

                await Migrator.MigrateAsync(chantier).NoSync();

                // The cancellation token is used only here; the other steps run to completion.
                if (synchroParameters.NeedPlansToBeSynchronized)
                {
                    planResults = (await SynchronizePlansAsync(chantier, token).NoSync()).ToList();
                }

                // Reached only when every earlier step succeeded, so after an exception the stored
                // state and version for the site stay unchanged.
                await UpdateSiteStateAsync(chantier, sitesStateHelper).NoSync();

                _siteProgressionVM.ProgressionState = SynchroItemProgressionState.Completed;

                return SiteSynchronizationResult.BuildSuccess(chantier, planResults);
            }
            catch (Exception e)
            {
                // Any exception from the steps above ends here and is returned in the result, not
                // rethrown; plan download errors do not reach this point because each one is
                // caught per plan.
                _siteProgressionVM.ProgressionState = SynchroItemProgressionState.InError;

                return SiteSynchronizationResult.BuildError(chantier, e, planResults);
            }
        }

        /// <summary>
        /// Pulls the site's changes since its stored sequence, keeps the savable documents whose
        /// type is not excluded, synchronizes GED documents, drops stale cached files, saves in
        /// bulk, then advances the sequence and rewrites any inconsistent documents.
        /// </summary>
        async Task UpdateSiteAsync(SiteModel site, SerializedSynchroSequences seqHelper)
        {
            var itemsToBeSaved = new ConcurrentBag<ISavable>();

            var siteService = new SiteService(site.Id);

            var localSequence = seqHelper.GetSequence(site.Id);

            var rows = await siteService.GetDocumentsAsync(true, localSequence, true).NoSync();

            foreach (var row in rows)
            {
                if (row.Doc != null)
                {
                    if (row.Doc is ISavable docSav)
                    {
                        if (IsDocumentSynchronizable(row.Doc))
                        {
                            itemsToBeSaved.Add(docSav);
                        }
                    }
                }
            }

            // GED documents use their own sequence key in the same helper and save it themselves,
            // before the site documents are written.
            await SynchronizeGedAsync(site, seqHelper).NoSync();

            if (itemsToBeSaved.Any())
            {
                // Stale cached files are removed before the new versions are saved.
                await CleanOldAttachmentsAsync(itemsToBeSaved);

                await GenericSaver.SaveOrUpdateBulkForImport(itemsToBeSaved).NoSync();
            }

            //On s'emmerde pas à sauvegarder si y'a rien
            if (rows.Any())
            {
                // The sequence is advanced only after the bulk save; if the save throws, the
                // stored sequence is unchanged and the same changes are requested again on the
                // next synchronization.
                seqHelper.AddSequencePlusOne(site.Id, rows.GetLastSeq().Value);
                await seqHelper.Save().NoSync();
            }

            //On vérifie si des problèmes ont eu lieu en synchro. S'il y en a, on remet les documents concernés dans un état sain.
            var itemsToBeOverriden = new List<ISavable>();

            // These documents are saved after the pulled ones, so their content is what remains
            // stored.
            foreach (var doc in await site.CheckProjectConsistencyAsync().NoSync())
            {
                itemsToBeOverriden.Add(doc);
            }

            if (itemsToBeOverriden.Any())
            {
                await GenericSaver.SaveOrUpdateBulkForImport(itemsToBeOverriden).NoSync();
            }
        }

        /// <summary>
        /// Deletes cached files that the incoming versions no longer reference. For example, local
        /// keys {k1, k2} and new photo keys {k2, k3} delete k1. Items that are neither single nor
        /// multi illustrated add no keys, so all of their local attachments are deleted.
        /// </summary>
        async Task CleanOldAttachmentsAsync(IEnumerable<ISavable> items)
        {
            try
            {
                var localItemsAttachments = await AttachmentsAccessor.GetDocsAttachmentsAsync(items.Select(item => item.Id).ToList());
                var newItemsAttachments = new List<string>();

                foreach (var item in items)
                {
                    if (item is SingleIllustratedDocumentBase singleIllu)
                    {
                        newItemsAttachments.Add(singleIllu.GetAttachmentKey(singleIllu.Photo.FileName));
                    }
                    else if (item is MultiIllustratedDocumentBase multiIllu)
                    {
                        foreach (var pj in multiIllu.Photos)
                        {
                            newItemsAttachments.Add(multiIllu.GetAttachmentKey(pj.FileName));
                        }
                    }
                }

                foreach (var attachment in localItemsAttachments.Except(newItemsAttachments))
                {
                    await ResourceBringerService.Instance.DeleteFileFromCacheAllFormatsAsync(attachment);
                }
            }
            catch (Exception e)
            {
                // FAIL SILENTLY parce qu'en fait c'est pas bien grave.
            }
        }

        /// <summary>
        /// Four types are matched by class name as a string and one by type, so renaming one of
        /// those classes makes its documents pass; every other type passes and is saved in
        /// UpdateSiteAsync.
        /// </summary>
        bool IsDocumentSynchronizable(ICouchDBDocument doc)
        {
            return
                   (doc.GetType().Name != "PrestatairesModel")
                && (doc.GetType().Name != "IntervenantsModel")
                && (doc.GetType().Name != "LotsChantierModel")
                && (doc.GetType().Name != "RolesChantierModel")
                && (doc.GetType() != typeof(ReserveModules));
        }

        /// <summary>
        /// Picks the plans to fetch, then runs five workers that drain a shared queue and collect
        /// one result per plan into a concurrent output queue.
        /// </summary>
        async Task<IEnumerable<PlanSynchronizationResult>> SynchronizePlansAsync(SiteModel site, CancellationToken token)
        {
            // Traitement des plans
            ConcurrentQueue<PlanModel> inputQueue;
            var outputQueue = new ConcurrentQueue<PlanSynchronizationResult>();

            if (ApplicationServices.Session.CurrentUser.IsSubcontractor())
            {
                // A subcontractor only gets the plans referenced by the IdPlan field of reserves
                // and positionable items; blank ids are dropped and duplicates removed before the
                // plans are loaded.
                var reservesPlanIds = await SitesAccessor.GetSpecificSiteDataFromTypeAsync(site.Id, "ReserveOprModel", "IdPlan").NoSync();
                var poisPlanIds = await SitesAccessor.GetSpecificSiteDataFromTypeAsync(site.Id, "PositionnableItemModel", "IdPlan").NoSync();
                var planIds = reservesPlanIds.Concat(poisPlanIds).Where(planId => !string.IsNullOrWhiteSpace(planId)).Distinct();
                inputQueue = new ConcurrentQueue<PlanModel>(await LazySerialization.GetBulkAsync<PlanModel>(planIds).NoSync());
            }
            else
            {
                // Other users get every plan below the site's root zone.
                var rootZone = await site.GetRootZoneAsync().NoSync();
                inputQueue = new ConcurrentQueue<PlanModel>(await rootZone.GetChildrenOfTypeAsync<PlanModel>().NoSync());
            }

            // Each worker dequeues until the queue is empty. After cancellation, each plan it
            // still takes is recorded as cancelled rather than downloaded, and a plan without a
            // photo produces no result at all.
            async Task localAction()
            {
                while (true)
                {
                    if (!inputQueue.TryDequeue(out var currentPlan))
                    {
                        //no more plans
                        break;
                    }

                    // The token is checked once per plan, so a download already started finishes
                    // even if cancellation arrives.
                    if (token.IsCancellationRequested)
                    {
                        outputQueue.Enqueue(PlanSynchronizationResult.BuildPlanCancellation(currentPlan.Id));
                    }
                    else
                    {
                        if (currentPlan != null && currentPlan.Photo != null)
                        {
                            try
                            {
                                // ThrowsException makes a failed download reach the catch below,
                                // where it becomes this plan's error result instead of failing the
                                // whole site.
                                await ResourceBringerService.Instance.BringResourceFileAsync(currentPlan.GetAttachmentKey(currentPlan.Photo.FileName), currentPlan.GetAttachmentWebServiceRelativeURI(currentPlan.Photo.FileName), ResourceOutputFormat.ORIGINAL, BringResourceErrorHandling.ThrowsException).NoSync();
                                outputQueue.Enqueue(PlanSynchronizationResult.BuildPlanSuccess(currentPlan.Id));
                            }
                            catch (Exception e)
                            {
                                DebugHelper.ConsoleTrace("Erreur dans la récupération d'un plan : " + currentPlan.Id + " - " + e.GetType().Name + " - " + e.Message, DebugHelper.TraceType.Error);
                                outputQueue.Enqueue(PlanSynchronizationResult.BuildPlanError(currentPlan.Id, e));
                            }
                        }
                    }
                }
            }

            // The capacity sets the number of workers, because the loop below adds one task per
            // unit of Capacity; changing 5 changes the parallelism.
            var localTasks = new List<Task>(5);

            for (int i = 0; i < localTasks.Capacity; i++)
            {
                localTasks.Add(Task.Run(localAction));
            }

            await Task.WhenAll(localTasks).NoSync();

            // Results arrive in completion order, not in the order of the input plans.
            return outputQueue;
        }

        /// <summary>
        /// Pulls the GED documents changed since the sequence stored under the GED service's
        /// relative URL, saves them all, and advances that sequence.
        /// </summary>
        public async Task SynchronizeGedAsync(SiteModel site, SerializedSynchroSequences seqHelper)
        {
            var gedsService = new GedsService(site.Id);

            //On récupère la dernière séquence enregistrée localement
            var localSequence = seqHelper.GetSequence(gedsService.GetRelativeUrl());

            var rows = await gedsService.GetDocumentsAsync(true, localSequence, true);

            //On s'emmerde pas s'y'a rien dans les GEDs.
            if (rows.Any())
            {
                var itemsToSave = new List<MyBaseDoc>();

                foreach (var row in rows)
                {
                    //Get oldDoc
                    var oldDoc = await LazySerialization.GetAsync<MyBaseDoc>(row.Doc.Id, null).NoSync();
                    // A document with no local copy gets revision 0, which later prevents any
                    // cache deletion for it.
                    var oldRev = oldDoc !=null ? ICouchDbDocumentExtension.ParseRevisionString(oldDoc.Rev) : 0;

                    itemsToSave.Add(row.Doc);

                    //On supprime uniquement les documents pour lesquels un nouveau Stub differe de l'ancien
                    if(row.Doc.Attachments.GetAll().Any() && 
                        row.Doc.Attachments.GetAll().Last().Value is DefaultAttachmentStub stub &&
                        oldRev != 0 &&
                        oldRev < stub.RevPos )
                    {
                        // Every row is saved, but a cached file is deleted only when the last
                        // attachment stub is newer than the local revision. For example, local
                        // revision 3 with RevPos 5 deletes the file, RevPos 3 keeps it, and a new
                        // document (revision 0) keeps it.
                        await ResourceBringerService.Instance.DeleteFileFromCacheAllFormatsAsync(oldDoc.GetAttachmentKey()).NoSync();
                    }
                }

                if(itemsToSave.Any())
                {
                    await GenericSaver.SaveOrUpdateBulkForImport(itemsToSave).NoSync();
                }

                //On met la dernière séquence reçue dans la bdd locale afin de récupérer uniquement ce qui viendra après
                seqHelper.AddSequencePlusOne(gedsService.GetRelativeUrl(), rows.GetLastSeq().Value);
                // Saved right away, so the GED position holds even if the site document save in
                // UpdateSiteAsync fails later.
                await seqHelper.Save().NoSync();
            }
        }

        /// <summary>
        /// Sends local changes in two stages. DocumentBase items are first committed or deleted one
        /// by one according to their flag, and items of other types are skipped in this loop. Then
        /// the bulk committers for reserves, appointments, minutes, plan infos, shared area
        /// contacts, audit elements and audit composition run in sequence for the site.
        /// </summary>
        async Task CommitDocumentsAsync(IEnumerable<ISynchronizable> docs, string siteId)
        {
            //On traite les documents
            foreach (var doc in docs)
            {
                if (doc is DocumentBase serializableDoc)
                {
                    if (serializableDoc.ActionFlag == ActionFlag.ToUpdate)
                    {
                        // The selector reads Rev from the StandardResponse returned by the server.
                        await DocumentBaseSynchronizationHelper.CommitDocumentAsync<StandardResponse>(serializableDoc, x => x.Rev).NoSync();
                    }
                    else if (serializableDoc.ActionFlag == ActionFlag.ToRemove)
                    {
                        await DocumentBaseSynchronizationHelper.DeleteDocumentAsync(serializableDoc).NoSync();
                    }
                }
            }

            await ElementsSynchronizationHelper.CommitBulkReservesAsync(siteId).NoSync();

            await new AppointmentsSynchronizer(siteId).CommitAppointmentsAsync().NoSync();

            await new MinutesSynchronizer(siteId).CommitAsync().NoSync();
            await new SitePlansInfosSynchronizer(siteId).CommitPlansInfosAsync().NoSync();
            await new SharedAreasContactsSynchronizer(siteId).CommitSharesAreasContactsAsync().NoSync();
            await ElementsSynchronizationHelper.CommitBulkAuditElementsAsync(siteId).NoSync();
            // The audit composition is loaded after the audit elements are committed, and only
            // then is it sent.
            var site = await AuditAccessor.GetAuditSiteCompositionAsync(siteId);
            await new AuditCompositionSynchronizer(site).CommitAuditCompositionAsync().NoSync();
        }
    }
}
