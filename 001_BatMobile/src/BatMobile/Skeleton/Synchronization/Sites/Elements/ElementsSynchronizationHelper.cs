/*
 * Commits a site's reserves or audit elements that are flagged for update or removal, using one
 * bulk request per kind, then updates the local documents from the per-document results. The
 * public methods select the commitable documents and call the bulk service.
 * ManageBulkResponseAsync matches each response entry to its document by id and applies successes
 * and not-found errors locally. It throws the remaining errors together after all entries are
 * handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Document;
using BatMobile.CouchDB.Exceptions;

using BatMobile.Database.Accessors;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Synchronization.Bulk;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Synchronization.Sites.Elements
{
    public static class ElementsSynchronizationHelper
    {
        private static async Task ManageBulkResponseAsync<T>(BulkResponse bulkResponse,
            IEnumerable<T> elements) where T : DocumentBase
        {
            // The lookup splits entries on IsErrorResponse, and a missing key yields an empty
            // group, so all-success and all-error responses both work. ToDictionary throws if two
            // successful entries share an id.
            var splitResponse = bulkResponse
                    .Responses
                    .ToLookup(r => r.IsErrorResponse());

            var (successesKVs, bulkErrors) = (
                splitResponse[false]
                    .ToDictionary(r => r.Id, r => r.Rev),
                splitResponse[true]);

            foreach (var successKV in successesKVs)
            {
                // First throws when a response id matches none of the documents that were sent.
                var element = elements.First(r => r.Id.Equals(successKV.Key));

                switch (element.ActionFlag)
                {
                    case ActionFlag.ToUpdate:

                        // The revision from the bulk response is stored before attachments are
                        // committed, so that call sees the new revision.
                        element.Revision = successKV.Value;

                        await DocumentBaseSynchronizationHelper
                            .CommitAttachmentsAsync(element).NoSync();

                        element.ActionFlag = ActionFlag.None;
                        await element.SaveForImport().NoSync();

                        break;
                    case ActionFlag.ToRemove:

                        await element.DeleteLocalAsync().NoSync();

                        break;
                }
            }

            var exceptions = new List<Exception>();

            foreach (var error in bulkErrors)
            {
                var element = elements.First(r => r.Id.Equals(error.Id));

                // A document the server no longer has is deleted locally rather than reported as
                // an error.
                if (error.BulkError == BulkError.NotFound)
                {
                    await element.DeleteLocalAsync().NoSync();
                }
                else
                {
                    exceptions.Add(new ApiException(
                                       error.BulkError.ToHttpStatusCode(),
                                       error.Error,
                                       "bulk_elements_" + nameof(T)));
                }
            }

            // Errors are thrown only after every success and not-found entry has been applied, so
            // one bad entry does not block the local updates of the others.
            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        public static async Task CommitBulkReservesAsync(string siteId)
        {
            var docs = (await ReservesAccessor.GetReservesBySiteAsync(siteId).NoSync()).ToList()
                .Where(d => d.IsCommitableDocument()).Distinct().ToList();
            // Documents with any other action flag are not sent, and an empty selection skips the
            // request.
            var reservesToCommit = docs.Where(r =>
                r.ActionFlag == ActionFlag.ToUpdate || r.ActionFlag == ActionFlag.ToRemove).ToList();

            if (reservesToCommit.Any())
            {
                var reservesService = new ReservesBulkService(siteId);
                var jResponse = await reservesService.UpdateManyReservesAsync(reservesToCommit).NoSync();
                await ManageBulkResponseAsync(jResponse, reservesToCommit);
            }
        }

        public static async Task CommitBulkAuditElementsAsync(string siteId)
        {
            var docs = (await AuditAccessor.GetAuditElementsBySiteAsync(siteId).NoSync()).ToList()
                .Where(d => d.IsCommitableDocument()).Distinct().ToList();
            var auditElementsToCommit = docs.Where(r =>
                r.ActionFlag == ActionFlag.ToUpdate || r.ActionFlag == ActionFlag.ToRemove).ToList();

            if (auditElementsToCommit.Any())
            {
                var auditElementsService = new AuditElementsBulkService(siteId);
                var jResponse = await auditElementsService.UpdateManyAuditElementsAsync(auditElementsToCommit).NoSync();
                await ManageBulkResponseAsync(jResponse, auditElementsToCommit);
            }
        }
    }
}
