/*
 * Records the assignation metadata entries that were edited or removed locally for one minute
 * section or subsection, so they can be stored in SQLite and later synchronized. The two lists
 * live in memory. BeforeSaving flattens them into JSON blob columns, and Initialize rebuilds them
 * after loading. Save, SaveForImport and DeleteAsync pass the object to GenericSaver only when Id
 * has a value.
 */
namespace BatMobile.Site.CompteRendu.Synchronization
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using BatMobile.Database;
    using BatMobile.SDK.Serialization;
    using BatMobile.Site.CompteRendu.Assignation;
    using BatMobile.Skeleton.Save;
    using BatMobile.Utils;
    using Newtonsoft.Json;
    using SQLite;

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class AssignationMetadataChangesDto : ISavable
    {
        #region Information provenance

        public string IdRoot { get; set; }

        public string SubSectionId { get; set; }

        public string SectionId { get; set; }

        public string MinuteId { get; set; }

        #endregion

        #region Renseignement de local

        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// The database stores this blob column. JSON output skips it because EditedMetadata itself
        /// is written there instead.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(EditedMetadataBlob))]
        public string EditedMetadataBlob { get; set; }

        /// <summary>
        /// SQLite ignores the list. TypeNameHandling.None on this JSON property keeps type names
        /// out of the outgoing JSON, unlike the Auto setting used for the blob.
        /// </summary>
        [JsonProperty(nameof(EditedMetadata), TypeNameHandling = TypeNameHandling.None)]
        [Ignore]
        public List<AssignationMetadata> EditedMetadata { get; set; }

        [JsonIgnore]
        [Column(nameof(RemovedMetadataBlob))]
        public string RemovedMetadataBlob { get; set; }

        [JsonProperty(nameof(RemovedMetadata), TypeNameHandling = TypeNameHandling.None)]
        [Ignore]
        public List<AssignationMetadata> RemovedMetadata { get; set; }
        #endregion

        #region Constructeurs
        public AssignationMetadataChangesDto()
        {
            // Both lists start empty, so Add and Count work before Initialize has run.
            EditedMetadata = new List<AssignationMetadata>();
            RemovedMetadata = new List<AssignationMetadata>();
            SerializationCache.Instance.AddObject(Id, this);
        }


        /// <summary>
        /// The chantierId argument is stored as IdRoot. The other ids keep their own names.
        /// </summary>
        public AssignationMetadataChangesDto(string id, string chantierId, string minuteId, string sectionId,string subSectionId) : this()
        {
            Id = id;
            IdRoot = chantierId;
            MinuteId = minuteId;
            SectionId = sectionId;
            SubSectionId = subSectionId;
        }
        #endregion

        #region API

        public void AddOrReplaceEditedElement(AssignationMetadata editedElement)
        {
            // Any entry for which TargetSame returns true against the new element is dropped
            // before appending. The list therefore keeps at most one entry per target: editing the
            // same target twice leaves only the second version, at the end of the list.
            EditedMetadata.RemoveAll(elem => elem.TargetSame(editedElement));
            EditedMetadata.Add(editedElement);
        }

        public bool CanSynchronize()
        {
            // A DTO with both lists empty has nothing to send. An entry in either list is enough.
            return this.EditedMetadata.Count > 0 || this.RemovedMetadata.Count > 0;
        }

        public async Task BeforeSaving(ISerializer serializer)
        {
            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();

            // Auto writes a $type only where an element's runtime type differs from the declared
            // AssignationMetadata, so subclasses survive the round trip through the blob.
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;

            this.EditedMetadataBlob = await serializer.SerializeAsync(EditedMetadata, customSerializerSettings).NoSync();
            this.RemovedMetadataBlob = await serializer.SerializeAsync(RemovedMetadata, customSerializerSettings).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            // The ?? fallback keeps both lists non-null when a blob deserializes to null.
            EditedMetadata = await serializer.DeserializeFromInternalObjectAsync<List<AssignationMetadata>>(this.EditedMetadataBlob).NoSync() ?? new List<AssignationMetadata>();
            RemovedMetadata = await serializer.DeserializeFromInternalObjectAsync<List<AssignationMetadata>>(this.RemovedMetadataBlob).NoSync() ?? new List<AssignationMetadata>();
        }

        public async virtual Task Save()
        {
            // Id is the primary key, so an object without one is skipped silently rather than
            // saved.
            if (string.IsNullOrWhiteSpace(Id))
                return;

            await Skeleton.Save.GenericSaver.Save(this).NoSync();
        }

        public async virtual Task SaveForImport()
        {
            if (string.IsNullOrWhiteSpace(Id))
                return;

            await Skeleton.Save.GenericSaver.SaveForImport(this).NoSync();
        }
        public async virtual Task DeleteAsync()
        {
            if (string.IsNullOrWhiteSpace(Id))
                return;

            await Skeleton.Save.GenericSaver.Delete(this).NoSync();
        }

        public static readonly string Prefix = nameof(AssignationMetadataChangesDto);
        #endregion
    }
}
