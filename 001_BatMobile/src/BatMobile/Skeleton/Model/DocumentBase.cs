#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.CouchDB.Document;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.SDK.Serialization;
using BatMobile.Services;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;
using BatMobile.Synchronization.Services;

#endregion Using


namespace BatMobile.Skeleton.Model
{
    /// <summary>
    /// Identity is the Id alone: Equals and GetHashCode compare nothing else.
    /// </summary>
    [Serializable]
    public abstract class DocumentBase : ISavable, ISynchronizable, ICouchDBDocument
    {
        #region Constructors

        public DocumentBase()
        {
        }

        /// <summary>
        /// Registers the instance in the global cache under its Id, replacing any object already
        /// cached there. The parameterless constructor does not register.
        /// </summary>
        public DocumentBase(string id)
        {
            Id = id;
            SerializationCache.Instance.AddObject(Id, this);
        }

        #endregion Constructors

        #region ISavable

        public virtual string GetPath()
        {
            return string.Empty;
        }

        public virtual string GetAttachmentsPath(PieceJointe pj)
        {
            return GetPath();
        }

        public virtual string GetAttachmentsThumbnailPath(PieceJointe pj)
        {
            return GetPath();
        }

        public virtual async Task Save()
        {
            await this.SaveAsync();
        }

        public virtual async Task SaveForImport()
        {
            await this.SaveForImportAsync();
        }

        public virtual string GetSerialTypeName()
        {
            return null;
        }

        #endregion ISavable

        [JsonIgnore]
        public virtual bool ToDelete => ActionFlag == ActionFlag.ToRemove;

        #region Properties

        [PrimaryKey]
        public virtual string Id { get; set; }
        public virtual string Revision { get; set; }
        public virtual DateTime DateRevision { get; set; }
        public virtual string LastEditor { get; set; }
        public virtual ActionFlag ActionFlag { get; set; }
        public virtual string Version { get; set; }

        #endregion Properties

        #region ISynchronizable

        /// <summary>
        /// Supprimer les documents liés.
        /// </summary>
        protected virtual async Task DeleteDependenciesAsync()
        {
            // GetDocumentsAsync includes this document, which is excluded to avoid deleting it
            // recursively. Distinct compares by Id, so a child reached twice is deleted once.
            foreach (ISynchronizable item in (await GetDocumentsAsync().NoSync()).Where(i => i != this).Distinct())
            {
                if (item != null)
                {
                    await item.DeleteAsync().NoSync();

                    if (item is DocumentBase docBase)
                    {
                        // Persists the ToRemove flag only for children that already have a server
                        // revision.
                        await docBase.SaveForRemove().NoSync();
                    }
                }
            }
        }

        /// <summary>
        /// Suppression d'un document.
        /// </summary>
        public async Task DeleteAsync()
        {
            // The flag is set first, so that ToDelete is already true while the dependencies are
            // deleted.
            ActionFlag = ActionFlag.ToRemove;

            await this.DeleteDependenciesAsync().NoSync();

            // Cached attachment files are removed in every format, whether or not the document
            // itself is deleted locally.
            if (this is IIllustrated iIllustratedDoc)
            {
                foreach (var pj in iIllustratedDoc.GetPieceJointes())
                {
                    await ResourceBringerService.Instance.DeleteFileFromCacheAllFormatsAsync(iIllustratedDoc.GetAttachmentKey(pj.FileName)).NoSync();
                }
            }
            
            // if this isn't a document on the server, delete it
            if (Revision == null)
            {
                await DeleteLocalAsync().NoSync();
            }
        }

        /// <summary>
        /// Removes cached attachments before deleting the stored document.
        /// </summary>
        public virtual async Task DeleteLocalAsync()
        {
            if (this is IIllustrated iIllustratedDoc)
            {
                foreach (var pj in iIllustratedDoc.GetPieceJointes())
                {
                    await ResourceBringerService.Instance.DeleteFileFromCacheAllFormatsAsync(iIllustratedDoc.GetAttachmentKey(pj.FileName)).NoSync();
                }
            }

            await GenericSaver.Delete(this).NoSync();
        }

        /// <summary>
        /// Get all capsules documents.
        /// </summary>
        /// <returns></returns>
        public virtual Task<IEnumerable<ISynchronizable>> GetDocumentsAsync()
        {
            // Overrides add children, but callers rely on this document being in the result.
            var ret = new List<ISynchronizable>() { this };

            return Task.FromResult<IEnumerable<ISynchronizable>>(ret);
        }

        /// <summary>
        /// Retourne les id des dépendances de ce document (i.e les documents inclus dedans directement ou indirectement)
        /// </summary>
        /// <returns>Les id des dépendances</returns>
        public virtual async Task<IEnumerable<string>> GetDependencies()
        {
            IEnumerable<ISynchronizable> documents = await GetDocumentsAsync().NoSync();

            // Excludes this document by Id. Every returned document must have a non-null Id.
            return documents.Select(doc => doc.Id).Where(id => !id.Equals(Id));
        }

        /// <returns>The web service relative URI.</returns>
        public virtual string GetWebServiceRelativeURI()
        {
            // Implement in derived class.
            return "";
        }


        public virtual DocumentBaseService GetDocumentService()
            => new DocumentBaseService(this);

        #endregion ISynchronizable

        public bool IsNew()
        {
            // Revisions look like "N-suffix". Null, empty or "0-…" count as new, while "3-…" does
            // not. A non-numeric prefix throws here, whereas ParseRevisionString returns 0.
            return string.IsNullOrEmpty(Revision) || int.Parse(Revision.Split('-').First()) == 0;
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        public virtual Task BeforeSaving(ISerializer serializer)
        {
            return Task.FromResult(true);
        }

        // Etant sur deuc threads différents, il ne peut être possible de partager un même sérialiser
        // pour chacun des documents, il en faut donc un nouveau à chaque fois
        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        public virtual Task Initialize(ISerializer serializer)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Copies only the base metadata, not fields declared by subclasses.
        /// </summary>
        public void Clone(DocumentBase document)
        {
            Id = document.Id;
            Revision = document.Revision;
            DateRevision = document.DateRevision;
            LastEditor = document.LastEditor;
            ActionFlag = document.ActionFlag;
            Version = document.Version;
        }

        /// <summary>
        /// Sealed so derived types cannot change identity. Two documents of different types with
        /// the same Id are equal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return obj is DocumentBase baseM && string.Equals(baseM.Id, Id);
        }

        public override int GetHashCode()
        {
            // Id must be set before the document is hashed, as in Distinct or as a dictionary key.
            return Id.GetHashCode();
        }
    }

    public static class DocumentBaseExtention
    {
        public static async Task SaveForRemove(this DocumentBase doc)
        {
            // Only a document known to the server is saved, so its ToRemove flag can be
            // synchronized. Others are not written again.
            if (doc.Revision != null)
            {
                await doc.Save();
            }
        }
    }

    [Serializable]
    public abstract class DocumentCollectionBase<T> : DocumentBase where T : DocumentBase, new()
    {
        #region Constructors

        public DocumentCollectionBase()
        {
        }

        /// <summary>
        /// Only this constructor creates Ids. Otherwise it comes from OnDeserialized or Initialize.
        /// </summary>
        public DocumentCollectionBase(string id) : base(id)
        {
            Ids = new List<string>();
        }

        #endregion Constructors

        #region Propriétés

        /// <summary>
        /// SQLite stores Ids as serialized text in this column. JSON carries Ids directly, and
        /// SQLite ignores it.
        /// </summary>
        [JsonIgnore]
        [Column("IdsBlob")]
        public string IdsBlob { get; set; }

        [JsonProperty("Ids")]
        [Ignore]
        protected virtual List<string> Ids { get; set; }

        #endregion Propriétés

        #region Methodes

        /// <summary>
        /// Add a child in the list. Must be overriden by child class.
        /// </summary>
        /// <param name="item">Item to add.</param>
        public virtual T AddItemAsync()
        {
            // Only the new id is recorded. Nothing is saved here.
            T item = CreateItem(IdFactory.CreateId(typeof(T)));
            AddItemAsync(item);
            return item;
        }

        public virtual void AddItemAsync(T item)
        {
            // No duplicate check: adding the same item twice stores its id twice.
            Ids.Add(item.Id);
        }

        public virtual void AddItemRangeAsync(IEnumerable<T> items)
        {
            Ids.AddRange(items.Select(i => i.Id));
        }

        /// <summary>
        /// Creates a blank item to fill.
        /// </summary>
        /// <returns>The item.</returns>
        public T CreateItem()
        {
            return CreateItem(IdFactory.CreateId(typeof(T)));
        }

        protected abstract T CreateItem(string id);

        /// <summary>
        /// Remove a child in the list. Must be overriden by child class.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        public virtual async Task RemoveItemAsync(T item)
        {
            // This collection is not saved here, so its updated Ids must be saved by the caller.
            Ids.Remove(item.Id);
            await item.DeleteAsync();

            await ((DocumentBase)item).SaveForRemove();
        }
        public virtual async Task RemoveItemRangeAsync(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                await RemoveItemAsync(item);
            }
        }

        /// <summary>
        /// Gets the items 
        /// </summary>
        /// <returns>The items.</returns>
        public virtual async Task<IEnumerable<T>> GetItemsAsync()
        {
            return await LazySerialization.GetBulkAsync<T>(Ids);
        }
        

        /// <summary>
        /// Sincronize ddbb after import.
        /// The <paramref name="docs"/> can have diff from bdd.
        /// </summary>
        /// <param name="docs"></param>
        /// <returns></returns>
        public virtual async Task CheckItemsConsistencyAsync(IEnumerable<ICouchDBDocument> docs)
        {
            var hasChanged = false;

            // Deferred query, evaluated again by each Any below. Flagged documents count as
            // absent. Example: Ids [a, b] and docs [b, c, a flagged ToRemove] give Ids [b, c],
            // saved once.
            var items = docs.OfType<T>().Where(r => !r.ToDelete);

            foreach (var item in items)
            {
                if (!Ids.Contains(item.Id))
                {
                    Ids.Add(item.Id);
                    hasChanged = true;
                }
            }

            // Iterates over a copy because Ids is modified in the loop.
            foreach (var id in Ids.ToList())
            {
                if (!items.Any(item => item.Id == id))
                {
                    Ids.Remove(id);
                    hasChanged = true;
                }
            }

            if (hasChanged)
            {
                await this.SaveForImport().NoSync();
            }
        }

        #endregion Methodes

        #region ISavable

        /// <summary>Call after deserialization</summary>
        [OnDeserialized]
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        // DO NOT DELETE IT IS USED INTESIVLY BY SERIALIZER selon dotnet
        void OnDeserialized(StreamingContext c)
        {
            // JSON without "Ids" leaves it null. Newtonsoft.Json runs this method after
            // deserialization.
            Ids = Ids ?? new List<string>();
        }

        #endregion ISavable

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();

            // Ids is flattened into IdsBlob before the row is written, since SQLite ignores Ids.
            IdsBlob = await serializer.SerializeAsync(Ids).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();
            
            var listResult = await serializer.DeserializeFromInternalObjectAsync<List<string>>(IdsBlob).NoSync();
            // A missing or null blob yields an empty list.
            Ids = listResult ?? new List<string>();
        }

        public override async Task<IEnumerable<ISynchronizable>> GetDocumentsAsync()
        {
            // Own document first, then each child's documents, which recursively flattens nested
            // collections. The result may hold duplicates.
            var documents = new List<ISynchronizable>(await base.GetDocumentsAsync().NoSync());

            foreach (T item in await GetItemsAsync().NoSync())
            {
                documents.AddRange(await item.GetDocumentsAsync().NoSync());
            }

            return documents;
        }
    }

    public static class ICouchDbDocumentExtension
    {
        /// <summary>
        /// Returns the int portion of the revision string in the document.
        /// </summary>
        /// <returns>The rev as number.</returns>
        private static int GetRevAsNumber(this ICouchDBDocument doc)
        {
            return ParseRevisionString(doc?.Revision);
        }

        /// <summary>
        /// Parse the revision string and get the revision part.
        /// </summary>
        /// <param name="revisionString">The revision string. This is in the format of [RevisionNo - someGuid]</param>
        /// <returns>The revision number.</returns>
        public static int ParseRevisionString(string revisionString)
        {
            // "12-abc" gives 12. Null, empty or "x-1" give 0.
            if (!int.TryParse(revisionString?.Split('-')?.FirstOrDefault(), out int revAsNumber))
            {
                revAsNumber = 0;
            }

            return revAsNumber;
        }

        /// <summary>
        /// Serializes part of the document this class represents so it can be committed with couch.
        /// </summary>
        /// <returns></returns>
        public static Newtonsoft.Json.Linq.JObject SerializeDocumentForCommit(this ICouchDBDocument document)
        {
            // Uses the app serializer's settings, so the names removed below must match the JSON
            // names it produces.
            var docSerialized = Newtonsoft.Json.Linq.JObject.FromObject(document, ApplicationServices.SerializerProvider.GetSerializer().Serializer);

            docSerialized.Remove("action_flag");
            docSerialized.Remove("attachments");
            docSerialized.Remove("version");
            docSerialized.Remove("date_revision");
            docSerialized.Remove("last_editor");
            // Type metadata and local-only fields are not sent to the server.
            docSerialized.Remove("$type");
            // files is deleted because files is used by some internal object, but not by the document
            docSerialized.Remove("_attachments");
            docSerialized.Remove("files");

            //// ignore unwanted properties
            if (document is Skeleton.Synchronization.ICommitPropertyFilter propertyFilter)
            {
                foreach (var toIgnore in propertyFilter.GetIgnoredProperties())
                {
                    // Names are matched against the serialized JSON names, not the C# property
                    // names.
                    docSerialized.Remove(toIgnore);
                }
            }

            return docSerialized;
        }
    }

}
