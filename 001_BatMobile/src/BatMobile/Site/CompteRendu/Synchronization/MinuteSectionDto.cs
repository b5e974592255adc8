/*
 * Tracks local changes to one minute section's sub-sections and keeps them between sessions.
 * MinuteSectionDto holds five in-memory lists. The content and structure edits are also written to
 * JSON, while the three local lists are JSON-ignored and live only in their stored blobs.
 * AddToEditedSubSections, AddToEditedStructure and AddToRemovedSubSections move a sub-section's
 * record between these lists as it is edited, removed or re-added. SQLite cannot map the lists, so
 * BeforeSaving has to run before a store to fill the string blob columns, and Initialize has to
 * run after loading to rebuild the lists from them. The smaller DTO classes carry sub-section
 * content, structure moves and site minute infos in serializable form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.CompteRendu.Synchronization
{
    /// <summary>
    /// A <see cref="Minute"/>'s "edited extra sub-sections" friendly Dto.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class MinuteSectionDto : ISavable
    {
        /// <summary>
        /// Starts every list empty so the merge methods and BeforeSaving never meet a null list,
        /// then registers the instance in the serialization cache under its current Id; Initialize
        /// later replaces the lists with the stored contents.
        /// </summary>
        public MinuteSectionDto()
        {
            EditedSubSections = new List<MinuteSubSectionContentDto>();
            EditedStructure = new List<MinuteSubSectionStructureDto>();
            LocalEditedSubSections = new List<string>();
            LocalAddedSubSections = new List<string>();
            LocalRemovedSubSections = new List<MinuteSubSectionContentDto>();
            SerializationCache.Instance.AddObject(Id, this);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the lists exist before the identifiers
        /// are assigned.
        /// </summary>
        public MinuteSectionDto(string id, string sectionId, string siteMinuteId, string name, bool isVisible) : this()
        {
            Id = id;
            SectionId = sectionId;
            SiteMinuteId = siteMinuteId;
            Name = name;
            IsVisible = isVisible;
        }

        /// <summary>
        /// Local storage key, excluded from JSON; the section's own id is sent under the JSON name
        /// "Id" through SectionId instead.
        /// </summary>
        [PrimaryKey, JsonIgnore] public string Id { get; set; }

        /// <summary>
        /// Différent de l'Id qui est en fait un mélange incluant aussi le MinuteId.
        /// </summary>
        [JsonProperty("Id")]
        public string SectionId { get; set; }

        public string SiteMinuteId { get; set; }

        public bool IsVisible { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Stored JSON of EditedSubSections, written by BeforeSaving and read back by Initialize;
        /// the list itself is marked Ignore so SQLite skips it, and every other Blob column is
        /// paired with its list the same way.
        /// </summary>
        [JsonIgnore, Column(nameof(EditedSubSectionsBlob))]
        public string EditedSubSectionsBlob { get; set; }

        /// <summary>
        /// Edited subsections that already exists online (aside for new ones using Local added changes or sections in Local Removed change).
        /// </summary>
        [JsonProperty("EditedSubSections", TypeNameHandling = TypeNameHandling.None), Ignore]
        public List<MinuteSubSectionContentDto> EditedSubSections { get; set; }

        [JsonIgnore, Column(nameof(EditedStructureBlob))]
        public string EditedStructureBlob { get; set; }

        /// <summary>
        /// Edited subsections structure that already exists online (aside for new ones using Local added changes or sections in Local Removed change).
        /// </summary>
        [JsonProperty("EditedStructure", TypeNameHandling = TypeNameHandling.None), Ignore]
        public List<MinuteSubSectionStructureDto> EditedStructure { get; set; }

        /// <summary>
        /// LocalEditedSubSections, LocalAddedSubSections and LocalRemovedSubSections are
        /// JSON-ignored, so they exist only in their blob columns and never reach the serialized
        /// object.
        /// </summary>
        [JsonIgnore, Column(nameof(LocalEditedSubSectionsBlob))]
        public string LocalEditedSubSectionsBlob { get; set; }

        /// <summary>
        /// Edited subsections already created online.
        /// </summary>
        [JsonIgnore, Ignore]
        public List<string> LocalEditedSubSections { get; set; }

        [JsonIgnore, Column(nameof(LocalAddedSubSectionsBlob))]
        public string LocalAddedSubSectionsBlob { get; set; }

        /// <summary>
        /// Ids of sub-sections created locally; AddToRemovedSubSections checks it to drop a
        /// sub-section that never existed online instead of recording a removal.
        /// </summary>
        [JsonIgnore, Ignore]
        public List<string> LocalAddedSubSections { get; set; }

        [JsonIgnore, Column(nameof(LocalRemovedSubSectionsBlob))]
        public string LocalRemovedSubSectionsBlob { get; set; }

        /// <summary>
        /// Subsections that existed online and has been deleted locally.
        /// </summary>
        [JsonIgnore, Ignore]
        public List<MinuteSubSectionContentDto> LocalRemovedSubSections { get; set; }

        /// <summary>
        /// Picks the DTO subtype from the runtime type: a MinuteSubSectionWithElements becomes a
        /// MinuteSubSectionWithElementsContentDto, anything else the base DTO. Only id, name,
        /// visibility and the tags reference are copied.
        /// </summary>
        private MinuteSubSectionContentDto CreateDtoForSubSection(MinuteSubSection subSection)
        {
            if (subSection is MinuteSubSectionWithElements)
                return new MinuteSubSectionWithElementsContentDto(subSection.Id, subSection.Name, subSection.IsVisible, subSection.Tags);
            return new MinuteSubSectionContentDto(subSection.Id, subSection.Name, subSection.IsVisible, subSection.Tags);
        }

        /// <summary>
        /// Builds a storage key by prefixing the section id, e.g. "S1" gives "MinuteSectionDto_S1".
        /// </summary>
        public static string BuildIdForSection(string sectionId)
        {
            return "MinuteSectionDto_" + sectionId;
        }

        /// <summary>
        /// Re-put a removed (from Local change) or edited (from online changes) subsection to the Online edited subsections changes.
        /// </summary>
        /// <param name="subSection"></param>
        /// <param name="isNew"></param>
        public void AddToEditedSubSections(MinuteSubSection subSection, bool isNew = false)
        {
            // Reset to default, if has been edited and removed (remove from Local removal)
            bool removedFromLocal = LocalRemovedSubSections.Remove(LocalRemovedSubSections.FirstOrDefault(s => s.Id == subSection.Id));

            // Just remove if exist as it can be a brand new one and it can be different than default
            var foundEditedSubSection = EditedSubSections.FirstOrDefault(e => e.Id == subSection.Id);
            // The old entry is dropped from both EditedSubSections and LocalEditedSubSections
            // before the checks below. The Contains tests that follow therefore only see an id
            // that has no matching content entry, which is the state AddToRemovedSubSections
            // leaves, since it removes the content but keeps the id.
            if(foundEditedSubSection != null)
            {
                EditedSubSections.Remove(foundEditedSubSection);
                LocalEditedSubSections.Remove(foundEditedSubSection?.Id);
            }

            // Three cases re-record the sub-section: a new one not just restored, a locally edited
            // one coming back from the removed list, or an existing one edited without being
            // restored. Example: online sub-section A is edited (A in EditedSubSections and
            // LocalEditedSubSections), then removed (content dropped, A put in
            // LocalRemovedSubSections). Re-adding it with isNew false gives removedFromLocal true
            // with A still in LocalEditedSubSections, so the second case re-adds its content. Had
            // A never been edited, no case matches and it just returns to its online state.
            if ((isNew && !LocalEditedSubSections.Contains(subSection.Id) && !removedFromLocal) ||
                (LocalEditedSubSections.Contains(subSection.Id) && removedFromLocal) ||
                (!isNew && !removedFromLocal))
            {
                EditedSubSections.Add(CreateDtoForSubSection(subSection));

                // Existing sub-sections are tracked as local edits and new ones as local
                // additions; a new one restored from the removed list goes into neither id list.
                if (!isNew)
                    LocalEditedSubSections.Add(subSection.Id);

                if (isNew && !removedFromLocal)
                    LocalAddedSubSections.Add(subSection.Id);
            }
        }

        /// <summary>
        /// Add a merged subsection structure change.
        /// When moving the same subsection, a 'delete' and then an 'add' are made,
        /// but only the latest one is interresting for the merging.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="index"></param>
        /// <param name="action"></param>
        public void AddToEditedStructure(string id, int index, SectionStructureActions action)
        {
            // Only the last entry is compared. A move recorded as a delete followed by an add of
            // the same id keeps just the add, e.g. (B, 2, delete) then (B, 0, add) leaves one
            // entry (B, 0, add). Earlier entries for that id stay in the list.
            var lastEdited = EditedStructure.LastOrDefault();
            if(lastEdited != null && lastEdited.Id == id)
            {
                EditedStructure.Remove(lastEdited);
            }
            EditedStructure.Add(new MinuteSubSectionStructureDto(id, index, action));
        }

        public void AddToRemovedSubSections(MinuteSubSection subSection)
        {
            // Discards pending content edits for the sub-section and the first structure change
            // recorded for its id.
            var edited = EditedSubSections.FirstOrDefault(s => s.Id == subSection.Id);
            if(edited != null)
            {
                EditedSubSections.Remove(edited);
            }
            var structure = EditedStructure.FirstOrDefault(s => s.Id == subSection.Id);
            if(structure != null)
            {
                EditedStructure.Remove(structure);
            }

            // A sub-section created locally never existed online, so it is only dropped from the
            // added list. Otherwise a DTO snapshot goes into LocalRemovedSubSections, which lets
            // AddToEditedSubSections later detect a restore.
            if (!LocalAddedSubSections.Contains(subSection.Id))
            {
                LocalRemovedSubSections.Add(CreateDtoForSubSection(subSection));
            }
            else
            {
                LocalAddedSubSections.Remove(subSection.Id);
            }
        }

        public async Task BeforeSaving(ISerializer serializer)
        {
            // Auto writes type names for items whose runtime type differs from the declared one,
            // so a MinuteSubSectionWithElementsContentDto stays distinguishable in the stored
            // blob. The JSON properties use TypeNameHandling.None, so serializing the whole object
            // writes no type names for these lists.
            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            EditedSubSectionsBlob = await serializer.SerializeAsync(EditedSubSections, customSerializerSettings).NoSync();
            EditedStructureBlob = await serializer.SerializeAsync(EditedStructure, customSerializerSettings).NoSync();
            LocalEditedSubSectionsBlob = await serializer.SerializeAsync(LocalEditedSubSections, customSerializerSettings).NoSync();
            LocalAddedSubSectionsBlob = await serializer.SerializeAsync(LocalAddedSubSections, customSerializerSettings).NoSync();
            LocalRemovedSubSectionsBlob = await serializer.SerializeAsync(LocalRemovedSubSections, customSerializerSettings).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            // Rebuilds each list from its blob; a null result falls back to an empty list so the
            // merge methods can run on a freshly loaded row.
            var editedSubSections =
                await serializer.DeserializeFromInternalObjectAsync<List<MinuteSubSectionContentDto>>(
                    EditedSubSectionsBlob).NoSync();

            EditedSubSections = editedSubSections ?? new List<MinuteSubSectionContentDto>();

            var editedStructure =
                await serializer.DeserializeFromInternalObjectAsync<List<MinuteSubSectionStructureDto>>(
                    EditedStructureBlob).NoSync();

            EditedStructure = editedStructure ?? new List<MinuteSubSectionStructureDto>();

            var localEditedSubSections =
                await serializer.DeserializeFromInternalObjectAsync<List<string>>(
                    LocalEditedSubSectionsBlob).NoSync();

            LocalEditedSubSections = localEditedSubSections ?? new List<string>();

            var localAddedSubSections =
                await serializer.DeserializeFromInternalObjectAsync<List<string>>(
                    LocalAddedSubSectionsBlob).NoSync();

            LocalAddedSubSections = localAddedSubSections ?? new List<string>();

            var localRemovedSubSections =
                await serializer.DeserializeFromInternalObjectAsync<List<MinuteSubSectionContentDto>>(
                    LocalRemovedSubSectionsBlob).NoSync();

            LocalRemovedSubSections = localRemovedSubSections ?? new List<MinuteSubSectionContentDto>();
        }

        public virtual async Task Save()
        {
            // A row without an Id is never saved; SaveForImport and DeleteAsync use the same
            // guard.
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

    /// <summary>
    /// Content snapshot of one sub-section: id, visibility, name and tags, with no elements.
    /// </summary>
    [Serializable]
    public class MinuteSubSectionContentDto
    {
        /// <summary>
        /// The public parameterless constructor lets Json.NET create instances when reading blobs
        /// and serialized data.
        /// </summary>
        public MinuteSubSectionContentDto()
        {

        }
        
        /// <summary>
        /// Tags is kept by reference, so later changes to the caller's dictionary show through this
        /// DTO.
        /// </summary>
        public MinuteSubSectionContentDto(string id, string name, bool isVisible, Dictionary<string, string> tags):this()
        {
            Id = id;
            Name = name;
            IsVisible = isVisible;
            Tags = tags;
        }

        public string Id { get; set; }

        public bool IsVisible { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// TypeNameHandling.None keeps type names off the tags dictionary even when the surrounding
        /// settings use Auto.
        /// </summary>
        [JsonProperty("Tags", TypeNameHandling = TypeNameHandling.None)]
        public Dictionary<string, string> Tags { get; set; }
    }

    /// <summary>
    /// Minute subsection structure change. Used mainly by the planner screen.
    /// </summary>
    [Serializable]
    public class MinuteSubSectionStructureDto
    {
        /// <summary>
        /// This is the only constructor, so Json.NET fills Id, Index and Action through it by
        /// matching parameter names when reading EditedStructureBlob.
        /// </summary>
        public MinuteSubSectionStructureDto(string id, int index, SectionStructureActions action)
        {
            Id = id;
            Index = index;
            Action = action;
        }

        public string Id { get; set; }

        /// <summary>
        /// Position for the action, stored exactly as AddToEditedStructure received it.
        /// </summary>
        public int Index { get; set; }

        public SectionStructureActions Action { get; set; }
    }

    /// <summary>
    /// A <see cref="MinuteSubSectionContentDto"/>with <see cref="MinuteElementBase"/>.
    /// </summary>
    [Serializable]
    public class MinuteSubSectionWithElementsContentDto : MinuteSubSectionContentDto
    {
        /// <summary>
        /// Adds no members; its runtime type alone marks a sub-section as having elements, and the
        /// Auto type naming in BeforeSaving records that type in the blob.
        /// </summary>
        public MinuteSubSectionWithElementsContentDto(string id, string name, bool isVisible, Dictionary<string, string> tags) : base(id, name, isVisible, tags)
        {

        }
    }

    /// <summary>
    /// Site Infos Dto for Json Serialization.
    /// </summary>
    [Serializable]
    public class SiteMinuteInfosDto
    {
        public bool IsVisible { get; set; }

        public int ReportNumber { get; set; }

        public DateTime Date { get; set; }

        public TimeSpan Time { get; set; }

        public string Location { get; set; }

        public string Agenda { get; set; }

        public DateTime NextDate { get; set; }

        public Decoupage.Model.Infos.DateModes NextDateMode { get; set; }

        public TimeSpan NextTime { get; set; }

        public string NextLocation { get; set; }

        public int DaysDeadline { get; set; }

        /// <summary>
        /// Copies each field of the given SiteMinuteInfos into a new DTO; a null argument throws
        /// NullReferenceException.
        /// </summary>
        public static SiteMinuteInfosDto FromSiteMinuteInfos(SiteMinuteInfos section)
        {
            var result = new SiteMinuteInfosDto
            {
                IsVisible = section.IsVisible,
                ReportNumber = section.ReportNumber,
                Date = section.Date,
                Time = section.Time,
                Location = section.Location,
                Agenda = section.Agenda,
                NextDate = section.NextDate,
                NextDateMode = section.NextDateMode,
                NextTime = section.NextTime,
                NextLocation = section.NextLocation,
                DaysDeadline = section.DaysDeadline
            };

            return result;
        }
    }
}
