/*
 * Accumulates element structure changes for one minute sub-section as an ordered list of
 * ElementStructureChangeDto entries. AddToEditedStuctureChanges appends each change without
 * merging, CanSynchronize reports whether any are pending and Reset clears them. BeforeSaving
 * turns the list into the EditedElementsBlob column before storage, and Initialize rebuilds it
 * after loading, falling back to an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.CompteRendu.Synchronization
{
    /// <summary>
    /// Represents changes made to a <see cref="Section.MinuteSubSection"/> <see cref="Elements.MinuteElementBase"/>'s structure.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SubSectionStructureChangesDto : ISavable
    {
        /// <summary>
        /// OBSOLETE - No more used, may be deleted in the next versions.
        /// </summary>
        public static readonly string Prefix = nameof(SubSectionStructureChangesDto);

        /// <summary>
        /// Starts with an empty list so changes can be appended before any Initialize.
        /// </summary>
        public SubSectionStructureChangesDto()
        {
            EditedElements = new List<ElementStructureChangeDto>();
            SerializationCache.Instance.AddObject(Id, this);
        }

        public SubSectionStructureChangesDto(string id, string chantierId, string minuteId, string sectionId, string subSectionId) : this()
        {
            Id = id;
            ChantierId = chantierId;
            SectionId = sectionId;
            SubSectionId = subSectionId;
            MinuteId = minuteId;
        }

        /// <summary>
        /// The context ids and Id are JSON-ignored, so the serialized form carries only
        /// EditedElements.
        /// </summary>
        [JsonIgnore]
        public string ChantierId { get; set; }
        [JsonIgnore]
        public string SectionId { get; set; }
        [JsonIgnore]
        public string SubSectionId { get; set; }
        [JsonIgnore]
        public string MinuteId { get; set; }

        [PrimaryKey, JsonIgnore]
        public string Id { get; set; }

        [JsonIgnore, Column(nameof(EditedElementsBlob))]
        public string EditedElementsBlob { get; set; }

        [JsonProperty("EditedElements", TypeNameHandling = TypeNameHandling.None), Ignore]
        public List<ElementStructureChangeDto> EditedElements { get; set; }

        public void AddToEditedStuctureChanges(string parentId, string elementId, int index, ElementStructureActions action)
        {
            // Every call appends, so repeated moves of one element are all kept in order. The DTO
            // constructor takes the element id first and the parent id second, the reverse of this
            // method's parameters.
            EditedElements.Add(new ElementStructureChangeDto(elementId, parentId, index, action));
        }

        public bool CanSynchronize()
        {
            return EditedElements.Any();
        }

        public void Reset()
        {
            // Only the in-memory list is cleared; EditedElementsBlob changes at the next
            // BeforeSaving.
            EditedElements.Clear();
        }

        public async Task BeforeSaving(ISerializer serializer)
        {
            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            // Auto type naming applies to the stored blob only; the JSON property itself uses
            // TypeNameHandling.None.
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            EditedElementsBlob = await serializer.SerializeAsync(EditedElements, customSerializerSettings).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            var editedElements =
                await serializer.DeserializeFromInternalObjectAsync<List<ElementStructureChangeDto>>(
                    EditedElementsBlob).NoSync();

            EditedElements = editedElements ?? new List<ElementStructureChangeDto>();
        }

        public virtual async Task Save()
        {
            // A row with an empty or whitespace Id is skipped by Save, SaveForImport and
            // DeleteAsync alike.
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
