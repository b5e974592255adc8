/*
 * Records pending element changes for one minute sub-section until they are synchronized. Edited
 * and removed elements are kept as the element objects themselves. LocalEditedElements and
 * LocalAddedElements hold ids that tell online elements edited locally apart from elements created
 * locally. AddToEditedSectionElements and RemoveSectionElement merge each change into these four
 * lists, CanSynchronize reports whether anything is pending and Reset empties them. BeforeSaving
 * fills the string blob columns before storage and Initialize rebuilds the lists after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.CompteRendu.Synchronization
{
    /// <summary>
    /// Represents changes made to a <see cref="Section.MinuteSubSection"/>.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SubSectionElementsChangesDto : ISavable
    {
        /// <summary>
        /// OBSOLETE - No more used, may be deleted in the next versions.
        /// </summary>
        public static readonly string Prefix = nameof(SubSectionElementsChangesDto);

        /// <summary>
        /// Starts the four lists empty so the merge methods never see null.
        /// </summary>
        public SubSectionElementsChangesDto()
        {
            EditedElements = new List<MinuteElementBase>();
            RemovedElements = new List<MinuteElementBase>();
            LocalEditedElements = new List<string>();
            LocalAddedElements = new List<string>();
            SerializationCache.Instance.AddObject(Id, this);
        }

        public SubSectionElementsChangesDto(string id, string chantierId, string minuteId, string sectionId, string subSectionId) : this()
        {
            Id = id;
            IdRoot = chantierId;
            SectionId = sectionId;
            MinuteId = minuteId;
            SubSectionId = subSectionId;
        }

        /// <summary>
        /// The context ids are JSON-ignored, so only Id and the four lists reach the serialized
        /// object.
        /// </summary>
        [JsonIgnore]
        public string IdRoot { get; set; }
        [JsonIgnore]
        public string SectionId { get; set; }
        [JsonIgnore]
        public string SubSectionId { get; set; }
        [JsonIgnore]
        public string MinuteId { get; set; }

        [PrimaryKey]
        public string Id { get; set; }

        [JsonIgnore, Column(nameof(EditedElementsBlob))]
        public string EditedElementsBlob { get; set; }

        [JsonProperty("EditedElements", TypeNameHandling = TypeNameHandling.None), Ignore]
        public List<MinuteElementBase> EditedElements { get; set; }

        [JsonIgnore, Column(nameof(RemovedElementsBlob))]
        public string RemovedElementsBlob { get; set; }

        [JsonProperty("RemovedElements", TypeNameHandling = TypeNameHandling.None), Ignore]
        public List<MinuteElementBase> RemovedElements { get; set; }

        [JsonIgnore, Column(nameof(LocalEditedElementsBlob))]
        public string LocalEditedElementsBlob { get; set; }

        [JsonProperty("LocalEditedElements", TypeNameHandling = TypeNameHandling.None), Ignore]
        public List<string> LocalEditedElements { get; set; }

        [JsonIgnore, Column(nameof(LocalAddedElementsBlob))]
        public string LocalAddedElementsBlob { get; set; }

        [JsonProperty("LocalAddedElements", TypeNameHandling = TypeNameHandling.None), Ignore]
        public List<string> LocalAddedElements { get; set; }

        /// <summary>
        /// Add a merged element change, either new or edited.
        /// - si new => add dans les nouveaux
        /// - sinon edited (isNew == false):
        /// Si l'element provient de retiré en local, vu qu'il existe en ligne, on doit le mettre en edité local
        /// mais pas oublier de le supprimer des retirés en local.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="isNew"></param>
        public void AddToEditedSectionElements(MinuteElementBase element, bool isNew = false)
        {
            // Si il a été édité puis supprimé, plus besoin de l'éditer alors on supprime tout
            bool removedFromLocal = RemovedElements.RemoveAll(removed => removed.Id == element.Id) > 0;

            // Just remove if exist as it can be a brand new one and it can be different than default
            var foundEditedElement = EditedElements.FirstOrDefault(e => e.Id == element.Id);
            // Dropping any previous version first means the element added below replaces it
            // instead of duplicating it.
            EditedElements.Remove(foundEditedElement);
            LocalEditedElements.Remove(foundEditedElement?.Id);

            // Three cases record the element: a new element not just restored, a locally edited
            // element restored from RemovedElements, or an online element edited without being
            // restored. Example: element E is created locally, then removed, which only takes it
            // out of LocalAddedElements. Re-adding it with isNew true finds removedFromLocal false
            // and E absent from LocalEditedElements, so it is recorded again as new.
            if ((isNew && !LocalEditedElements.Contains(element.Id) && !removedFromLocal) ||
                (LocalEditedElements.Contains(element.Id) && removedFromLocal) ||
                (!isNew && !removedFromLocal))
            {
                // Stores the caller's element instance, not a copy, so later changes to that
                // object show in the pending edit.
                EditedElements.Add(element);

                if (!isNew)
                    LocalEditedElements.Add(element.Id);
                // The Contains check keeps each id at most once in LocalAddedElements.
                if (isNew && !removedFromLocal && !LocalAddedElements.Contains(element.Id))
                    LocalAddedElements.Add(element.Id);
            }
        }

        public void RemoveSectionElement(MinuteElementBase element)
        {
            // Removes the entry using the list's own equality check on the object, not an id
            // comparison. It then either forgets a locally created element or records the removal.
            // LocalEditedElements is left unchanged, which lets AddToEditedSectionElements
            // recognize a restored edited element.
            EditedElements.Remove(element);

            if (!LocalAddedElements.Contains(element.Id))
            {
                RemovedElements.Add(element);
            }
            else
            {
                LocalAddedElements.Remove(element.Id);
            }
        }

        /// <summary>
        /// Only EditedElements and RemovedElements count; entries in the local id lists alone
        /// report nothing to synchronize.
        /// </summary>
        public bool CanSynchronize()
        {
            return EditedElements.Any() || RemovedElements.Any();
        }

        /// <summary>
        /// Clears the lists in memory only; the blob columns keep the old content until
        /// BeforeSaving runs again.
        /// </summary>
        public void Reset()
        {
            EditedElements.Clear();
            RemovedElements.Clear();
            LocalEditedElements.Clear();
            LocalAddedElements.Clear();
        }

        public async Task BeforeSaving(ISerializer serializer)
        {
            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            // Auto type naming records the runtime type of each element whose type differs from
            // MinuteElementBase, so the blobs keep the concrete element types.
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            EditedElementsBlob = await serializer.SerializeAsync(EditedElements, customSerializerSettings).NoSync();
            RemovedElementsBlob = await serializer.SerializeAsync(RemovedElements, customSerializerSettings).NoSync();
            LocalEditedElementsBlob = await serializer.SerializeAsync(LocalEditedElements, customSerializerSettings).NoSync();
            LocalAddedElementsBlob = await serializer.SerializeAsync(LocalAddedElements, customSerializerSettings).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            // Null results become empty lists so merging works on freshly loaded rows.
            var editedElements =
                await serializer.DeserializeFromInternalObjectAsync<List<MinuteElementBase>>(EditedElementsBlob).NoSync();
            EditedElements = editedElements ?? new List<MinuteElementBase>();

            var removedElements =
                await serializer.DeserializeFromInternalObjectAsync<List<MinuteElementBase>>(RemovedElementsBlob).NoSync();
            RemovedElements = removedElements ?? new List<MinuteElementBase>();

            var localEditedElements =
                await serializer.DeserializeFromInternalObjectAsync<List<string>>(LocalEditedElementsBlob).NoSync();
            LocalEditedElements = localEditedElements ?? new List<string>();

            var localAddedElements =
                await serializer.DeserializeFromInternalObjectAsync<List<string>>(LocalAddedElementsBlob).NoSync();
            LocalAddedElements = localAddedElements ?? new List<string>();
        }

        public virtual async Task Save()
        {
            // Rows without an Id are never saved, imported or deleted.
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.Save(this).NoSync();
        }

        public virtual async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.SaveForImport(this).NoSync();
        }

        public virtual async Task DeleteAsync()
        {
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.Delete(this).NoSync();
        }
    }
}
