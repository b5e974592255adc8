/*
 * Pushes a site's locally pending minute changes to the remote document store, one minute at a
 * time, and then pushes the site's archived minute data. CommitAsync drives the flow. Each minute
 * document is committed or deleted first, and only a minute that is kept has its infos,
 * assignation metadata, sections, sub-section elements and structures, pictures and customization
 * sent. The per-change loops keep going past single failures, collect them and throw one
 * AggregateException at the end. That exception also stops CommitAsync before any later minute and
 * before the archived data. A remote "document missing" error counts as settled: the local pending
 * record is deleted instead of being kept for retry.
 */
using BatMobile.CouchDB.Document;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu;
using BatMobile.Site.CompteRendu.Models.Archive;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Skeleton.Model;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Minute;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Synchronization.Sites.Minutes
{
    /// <summary>
    /// Holds one site id. Each CommitAsync call re-reads that site's minutes from local storage, so
    /// later local edits are picked up on the next call.
    /// </summary>
    public class MinutesSynchronizer
    {
        readonly string _siteId;

        /// <summary>
        /// Replaced on each CommitAsync call with the minutes loaded for _siteId.
        /// </summary>
        IEnumerable<SiteMinute> _minutes;

        public MinutesSynchronizer(string siteId)
        {
            _siteId = siteId;
        }

        /// <summary>
        /// Returns whether the minute still exists after the commit, which tells CommitAsync
        /// whether to send its child data. ToUpdate commits through the shared helper and returns
        /// true. ToRemove deletes the minute remotely, then locally, and returns false. Any other
        /// flag returns true without sending the minute itself, so its child changes are still
        /// pushed.
        /// </summary>
        private async Task<bool> CommitSiteMinuteAsync(SiteMinute minute)
        {
            if (minute.ActionFlag == ActionFlag.ToUpdate)
            {
                await DocumentBaseSynchronizationHelper.CommitDocumentAsync<SiteMinute>(minute, (min) => min.Revision).NoSync();
            }
            else if (minute.ActionFlag == ActionFlag.ToRemove)
            {
                // Remote deletion comes before local deletion, so a failed remote call leaves the
                // local record, still flagged ToRemove, for the next run. If the server already
                // lacks the document, only the local copy is removed; other errors propagate.
                try
                {
                    DocumentBaseService siteMinutesService = minute.GetDocumentService();
                    await siteMinutesService.DeleteDocumentAsync().NoSync();
                    await minute.DeleteLocalAsync().NoSync();
                }
                catch (ApiException ae) when (ae.IsDocumentMissing())
                {
                    await minute.DeleteLocalAsync().NoSync();
                }
                // False makes CommitAsync skip the child commits, because the minute is now gone
                // on both sides.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends each pending section change stored locally for the minute. The pending record is
        /// deleted once the server accepts it, or once the server reports the target missing. Other
        /// failures leave the record for a later run and are collected, so one bad section does not
        /// block the rest. Example: with three records where the second fails with a network error,
        /// the first and third are deleted locally and an AggregateException holding one exception
        /// is thrown after the loop.
        /// </summary>
        private async Task CommitMinuteSectionsAsync(SiteMinute minute)
        {
            List<Exception> exceptions = new List<Exception>();

            IEnumerable<MinuteSectionDto> dtos = await MinutesAccessor.GetMinuteSectionDtosByMinuteAsync(minute.Id).NoSync();
            foreach (MinuteSectionDto dto in dtos)
            {
                try
                {
                    MinuteSectionsService minuteSectionsService = new MinuteSectionsService(minute.IdRoot, minute.Id);
                    await minuteSectionsService.UpdateSectionAsync(dto).NoSync();
                    await dto.DeleteAsync().NoSync();
                }
                catch (ApiException ae) when (ae.IsDocumentMissing())
                {
                    await dto.DeleteAsync().NoSync();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            // Throwing here ends CommitAsync, so later minutes and the archived data are not
            // pushed in this run.
            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <summary>
        /// Uses the same collect-then-throw pattern as CommitMinuteSectionsAsync, for element
        /// changes addressed by section and sub-section.
        /// </summary>
        private async Task CommitSectionsElementsAsync(SiteMinute minute)
        {
            List<Exception> exceptions = new List<Exception>();

            IEnumerable<SubSectionElementsChangesDto> dtos = await MinutesAccessor.GetSubSectionElementsChangesForMinuteAsync(minute.Id).NoSync();
            foreach (SubSectionElementsChangesDto dto in dtos)
            {
                try
                {
                    // Records that CanSynchronize rejects are not sent, but they are still
                    // deleted, so they are dropped rather than retried.
                    if (dto.CanSynchronize())
                    {
                        MinuteSubSectionElementsService minuteSubSectionElementsService =
                            new MinuteSubSectionElementsService(minute.IdRoot, minute.Id, dto.SectionId, dto.SubSectionId);
                        await minuteSubSectionElementsService.UpdateElementsAsync(dto).NoSync();
                    }
                    await dto.DeleteAsync().NoSync();
                }
                catch (ApiException ae) when (ae.IsDocumentMissing())
                {
                    await dto.DeleteAsync().NoSync();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <summary>
        /// Mirrors CommitSectionsElementsAsync for sub-section structure changes, including
        /// deleting records that CanSynchronize rejects.
        /// </summary>
        private async Task CommitElementsStructuresAsync(SiteMinute minute)
        {
            List<Exception> exceptions = new List<Exception>();

            IEnumerable<SubSectionStructureChangesDto> dtos =
                await MinutesAccessor.GetSubSectionStructureChangesForMinuteAsync(minute.Id).NoSync();
            foreach (SubSectionStructureChangesDto dto in dtos)
            {
                try
                {
                    if (dto.CanSynchronize())
                    {
                        MinuteSubSectionStructureService minuteSubSectionStructureService =
                            new MinuteSubSectionStructureService(minute.IdRoot, minute.Id, dto.SectionId, dto.SubSectionId);
                        await minuteSubSectionStructureService.UpdateStructureAsync(dto).NoSync();
                    }
                    await dto.DeleteAsync().NoSync();
                }
                catch (ApiException ae) when (ae.IsDocumentMissing())
                {
                    await dto.DeleteAsync().NoSync();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <summary>
        /// Sends the minute's infos only when a local infos record exists and is flagged ToUpdate.
        /// A missing remote document is ignored, and the local record is not changed here. Any
        /// other error propagates out of CommitAsync.
        /// </summary>
        private async Task CommitMinuteInfosAsync(SiteMinute minute)
        {
            SiteMinuteInfos minuteInfos = await MinutesAccessor.GetMinutesInfosAsync(minute.Id).NoSync();
            if (minuteInfos != null && minuteInfos.ActionFlag == ActionFlag.ToUpdate)
            {
                try
                {
                    MinuteInfosService minuteInfosService = new MinuteInfosService(minute.IdRoot, minute.Id, minute.SiteMinuteInfosId);
                    await minuteInfosService.UpdateInfosAsync(minuteInfos).NoSync();
                }
                catch (ApiException ae) when (ae.IsDocumentMissing())
                { }
            }
        }

        /// <summary>
        /// Assignation metadata changes are addressed by section only. Rejected records and records
        /// whose target is missing are deleted, and other failures are collected as in the section
        /// loops.
        /// </summary>
        private async Task CommitMinutesAssignationMetadatasAsync(SiteMinute minute)
        {
            List<Exception> exceptions = new List<Exception>();

            IEnumerable<AssignationMetadataChangesDto> assignationsChanges =
                await MinutesAccessor.GetAssignationsChangesForMinuteAsync(minute.Id).NoSync();
            foreach (AssignationMetadataChangesDto assignationsChange in assignationsChanges)
            {
                try
                {
                    if (assignationsChange.CanSynchronize())
                    {
                        MinuteAssignationMetadataService minuteAssignationMetadataService =
                            new MinuteAssignationMetadataService(minute.IdRoot, minute.Id, assignationsChange.SectionId);
                        await minuteAssignationMetadataService.UpdateMetadataAsync(assignationsChange).NoSync();
                    }
                    await assignationsChange.DeleteAsync();
                }
                catch (ApiException ae) when (ae.IsDocumentMissing())
                {
                    await assignationsChange.DeleteAsync();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <summary>
        /// Pictures follow the same flag rules as the minute itself. Only failures in the ToRemove
        /// branch are collected. An error while committing a ToUpdate picture propagates at once
        /// and skips the remaining pictures.
        /// </summary>
        private async Task CommitMinutesElementPicturesAsync(SiteMinute minute)
        {
            List<Exception> exceptions = new List<Exception>();
            IEnumerable<MinuteElementPicture> pictures = await MinutesAccessor.GetPicturesByMinuteAsync(minute.Id);
            foreach (MinuteElementPicture picture in pictures)
            {
                if (picture.ActionFlag == ActionFlag.ToUpdate)
                {
                    await DocumentBaseSynchronizationHelper.CommitDocumentAsync<MinuteElementPicture>(picture, (pic) => pic.Revision).NoSync();
                }
                else if (picture.ActionFlag == ActionFlag.ToRemove)
                {
                    try
                    {
                        DocumentBaseService minuteElementPicturesService = picture.GetDocumentService();
                        await minuteElementPicturesService.DeleteDocumentAsync().NoSync();
                        await picture.DeleteLocalAsync().NoSync();
                    }
                    catch (ApiException ae) when (ae.IsDocumentMissing())
                    {
                        await picture.DeleteLocalAsync().NoSync();
                    }
                    catch (Exception e)
                    {
                        exceptions.Add(e);
                    }
                }
            }
            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <summary>
        /// Works on the whole site rather than on one minute, and all seven archived collections
        /// are loaded before any of them is committed.
        /// </summary>
        private async Task CommitSiteArchivedMinutesDataAsync()
        {
            IEnumerable<ArchivedAttachmentsNotes> archivedAttachments =
                await MinutesAccessor.GetArchivedMinuteDataBySiteAsync<ArchivedAttachmentsNotes>(_siteId).NoSync();
            IEnumerable<ArchivedGeneralNotes> archivedGeneral = await MinutesAccessor.GetArchivedMinuteDataBySiteAsync<ArchivedGeneralNotes>(_siteId).NoSync();
            IEnumerable<ArchivedRolesNotes> archivedRoles = await MinutesAccessor.GetArchivedMinuteDataBySiteAsync<ArchivedRolesNotes>(_siteId).NoSync();
            IEnumerable<ArchivedLotsNotes> archivedLots = await MinutesAccessor.GetArchivedMinuteDataBySiteAsync<ArchivedLotsNotes>(_siteId).NoSync();
            IEnumerable<ArchivedSiteMinute> archivedSiteMinute = await MinutesAccessor.GetArchivedMinuteDataBySiteAsync<ArchivedSiteMinute>(_siteId).NoSync();
            IEnumerable<ArchivedSiteMinuteInfos> archivedSiteMinuteInfos =
                await MinutesAccessor.GetArchivedMinuteDataBySiteAsync<ArchivedSiteMinuteInfos>(_siteId).NoSync();
            IEnumerable<ArchivedMinuteCustomization> archivedMinuteCustomization =
                await MinutesAccessor.GetArchivedMinuteDataBySiteAsync<ArchivedMinuteCustomization>(_siteId).NoSync();

            // The archived site minutes are committed first, then the note types, then infos and
            // customization.
            await CommitArchivedDataAsync(archivedSiteMinute).NoSync();
            await CommitArchivedDataAsync(archivedAttachments).NoSync();
            await CommitArchivedDataAsync(archivedGeneral).NoSync();
            await CommitArchivedDataAsync(archivedRoles).NoSync();
            await CommitArchivedDataAsync(archivedLots).NoSync();
            await CommitArchivedDataAsync(archivedSiteMinuteInfos).NoSync();
            await CommitArchivedDataAsync(archivedMinuteCustomization).NoSync();
        }

        /// <summary>
        /// Only ToUpdate documents are sent. Archived documents with any other flag, including
        /// ToRemove, are left untouched. The first failure stops the remaining documents and the
        /// remaining types.
        /// </summary>
        private async Task CommitArchivedDataAsync<T>(IEnumerable<T> archivedData) where T : DocumentBase, IArchivedMinuteData
        {
            foreach (T document in archivedData)
            {
                if (document.ActionFlag == ActionFlag.ToUpdate)
                {
                    await DocumentBaseSynchronizationHelper.CommitDocumentAsync<T>(document, (doc) => doc.Revision).NoSync();
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as CommitMinuteInfosAsync: customization is sent only when it
        /// exists and is flagged ToUpdate, and a missing remote document is ignored.
        /// </summary>
        private async Task CommitMinuteCustomization(SiteMinute minute)
        {
            MinuteCustomization customization = await MinutesAccessor.GetMinuteCustomizationAsync(minute.Id).NoSync();
            if (customization != null && customization.ActionFlag == ActionFlag.ToUpdate)
            {
                try
                {
                    MinuteCustomizationsService minuteCustomizationService = new MinuteCustomizationsService(minute.IdRoot, minute.Id);
                    await minuteCustomizationService.UpdateCustomizationAsync(customization).NoSync();
                }
                catch (ApiException ae) when (ae.IsDocumentMissing())
                { }
            }
        }

        /// <summary>
        /// Within each minute, the steps run in this order: infos, assignation metadata, sections,
        /// element changes, structures, pictures, customization. An exception thrown by any step
        /// ends the whole call.
        /// </summary>
        public async Task CommitAsync()
        {
            _minutes = await MinutesAccessor.GetMinutesBySiteAsync(_siteId).NoSync();
            foreach (SiteMinute minute in _minutes)
            {
                // A minute flagged ToRemove is deleted, and its child changes are not pushed.
                if (await CommitSiteMinuteAsync(minute).NoSync())
                {
                    await CommitMinuteInfosAsync(minute).NoSync();
                    await CommitMinutesAssignationMetadatasAsync(minute).NoSync();
                    await CommitMinuteSectionsAsync(minute).NoSync();
                    await CommitSectionsElementsAsync(minute).NoSync();
                    await CommitElementsStructuresAsync(minute).NoSync();
                    await CommitMinutesElementPicturesAsync(minute).NoSync();
                    await CommitMinuteCustomization(minute).NoSync();
                }
            }
            // Runs once, after every minute has been handled.
            await CommitSiteArchivedMinutesDataAsync().NoSync();
        }
    }
}
