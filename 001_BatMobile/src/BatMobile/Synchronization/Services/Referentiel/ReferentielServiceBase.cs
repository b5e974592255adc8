/*
 * Base for reference-data services that mirror a server collection into the local user-space
 * database. SynchronizeAsync pulls the rows changed since the sequence stored under RelativeUrl,
 * saves them in bulk and advances that sequence. PurgeDataAsync then fetches the full row list and
 * deletes local documents of each AssociatedTypes entry whose id the server no longer returns.
 * Subclasses supply the URL and the types to purge, and may switch off sequence tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Document;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SDK.Utils;
using BatMobile.Utils;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public abstract class ReferentielServiceBase<T> : ElementsServiceBase, IReferentielService
        where T : ICouchDBDocument
    {
        protected override string RelativeUrl
        {
            get
            {
                return "/referentielservices/";
            }
        }

        /// <summary>
        /// When false, every sync passes sequence 0, and the stored sequence is neither read nor
        /// updated.
        /// </summary>
        protected virtual bool NeedFromSequence { get { return true; } }

        abstract protected IEnumerable<Type> AssociatedTypes { get; }

        protected async Task PurgeDataAsync()
        {
            IRows Rows;

            // The interface type uses the untyped GetAllAsync, while a concrete document type uses
            // the typed overload.
            if (typeof(T) == typeof(ICouchDBDocument))
                Rows = await GetAllAsync(false).NoSync();

            else
                Rows = await GetAllAsync<T>(false).NoSync();

            foreach (var type in AssociatedTypes)
            {
                // Local ids {A,B,C} and server ids {A,C} give {B} to delete. An empty server list
                // removes every local document of the type.
                var idsToBePurged = (await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(type).NoSync()).Except(Rows.GetRowIds()).ToList();

                if (idsToBePurged.Any())
                    await UserSpaceDatabaseManager.Instance.DeleteManyAsync(type, idsToBePurged).NoSync();
            }
        }

        public async Task SynchronizeAsync()
        {
            var seqHelper = await SerializedSynchroSequences.GetInstanceAsync().NoSync();

            List<ISavable> itemsToBeSaved = new List<ISavable>();

            int localSequence = NeedFromSequence ? seqHelper.GetSequence(RelativeUrl) : 0;

            IRows Rows;

            if (typeof(T) == typeof(ICouchDBDocument))
                Rows = await GetAllAsync(true, localSequence, true).NoSync();

            else
                Rows = await GetAllAsync<T>(true, localSequence, true).NoSync();

            itemsToBeSaved.AddRange(Rows.GetDocuments().Cast<ISavable>());

            if (itemsToBeSaved.Any())
            {
                // Saving comes before the sequence is written, so if it throws, the sequence stays
                // put and the same changes are fetched again.
                await GenericSaver.SaveOrUpdateBulkForImport(itemsToBeSaved).NoSync();

                if (NeedFromSequence)
                {
                    seqHelper.AddSequencePlusOne(RelativeUrl, (Rows.GetLastSeq().Value));
                    await seqHelper.Save().NoSync();
                }
            }

            // The purge runs even when nothing changed, so server-side deletions always reach the
            // local store.
            await PurgeDataAsync().NoSync();
        }
    }
}
