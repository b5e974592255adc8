/*
 * Synchronizes the documents that make up one site-minute template, addressed by its id.
 * SynchronizeAsync pulls changes since the sequence stored under this template's own URL, saves
 * them and advances the sequence. It then purges local documents of the seven template-part types
 * that belong to this template but are no longer on the server, and returns what it saved. The
 * purge is scoped by an SQL query per type, not by every id of the type.
 */
using BatMobile.CouchDB.Document;
using BatMobile.Database;
using BatMobile.SDK.Utils;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Skeleton.Utils;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class SiteMinuteTemplateService : ElementsServiceBase
    {
        protected string _siteMinuteTemplateId;

        protected override string RelativeUrl
        {
            get
            {
                // The sequence key includes the template id, so each template keeps its own sync
                // position.
                return UrlBuilder.Combine("ancestorservices", _siteMinuteTemplateId);
            }
        }

        protected IEnumerable<Type> AssociatedTypes
        {
            get
            {
                return new List<Type> { typeof(GeneralNotesTemplate), typeof(AttachmentsNotesTemplate), typeof(LotsNotesTemplate),
                typeof(RolesNotesTemplate), typeof(MinuteCustomizationTemplate), typeof(MinuteElementPictureTemplate), typeof(SiteMinuteInfosTemplate) };
            }
        }

        public SiteMinuteTemplateService(string siteMinuteTemplateId)
        {
            _siteMinuteTemplateId = siteMinuteTemplateId;
        }

        protected async Task PurgeDataAsync()
        {
            IRows Rows = await GetAllAsync(false).NoSync();

            foreach (var type in AssociatedTypes)
            {
                var idsToBePurged = (await GetSiteMinuteTemplateRelatedAllIdsAsync(type).NoSync()).Except(Rows.GetRowIds()).ToList();

                if (idsToBePurged.Any())
                    await UserSpaceDatabaseManager.Instance.DeleteManyAsync(type, idsToBePurged).NoSync();
            }
        }

        protected async Task<IEnumerable<string>> GetSiteMinuteTemplateRelatedAllIdsAsync(Type type)
        {
            // Two of the types link to the template through SiteMinuteTemplateId, and the others
            // through SiteMinuteId.
            string siteMinuteTemplatePropName = (type == typeof(MinuteCustomizationTemplate) || type == typeof(MinuteElementPictureTemplate)) ?
                            "SiteMinuteTemplateId" : "SiteMinuteId";

            // Single quotes are doubled so the id can sit inside an SQL string literal: a'b
            // becomes 'a''b'.
            string escapedSiteMinuteTemplateId = _siteMinuteTemplateId?.Replace("'", "''");

            return await UserSpaceDatabaseManager.Instance.Query(string.Concat("SELECT Id FROM ", type.Name, " WHERE ", siteMinuteTemplatePropName, " = '", escapedSiteMinuteTemplateId, "'")).NoSync();
        }

        public async Task<IEnumerable<ISavable>> SynchronizeAsync()
        {
            var seqHelper = await SerializedSynchroSequences.GetInstanceAsync().NoSync();

            List<ISavable> itemsToBeSaved = new List<ISavable>();

            // Unlike the referentiel base class, the sequence is always read here.
            int localSequence = seqHelper.GetSequence(RelativeUrl);

            IRows Rows = await GetAllAsync(true, localSequence, true).NoSync();

            itemsToBeSaved.AddRange(Rows.GetDocuments().Cast<ISavable>());

            if (itemsToBeSaved.Any())
            {
                await GenericSaver.SaveOrUpdateBulkForImport(itemsToBeSaved).NoSync();

                seqHelper.AddSequencePlusOne(RelativeUrl, (Rows.GetLastSeq().Value));
                await seqHelper.Save().NoSync();
            }

            await PurgeDataAsync().NoSync();

            // Returns only the fetched documents, and an empty list when nothing changed. Purged
            // documents are not included.
            return itemsToBeSaved;
        }
    }
}
