/*
 * Stores a named group of audit form templates as a list of child ids. SQLite keeps that list as a
 * serialized string column, and JSON keeps it as the plain list. As with the templates,
 * BeforeSaving fills the blob before a write and Initialize rebuilds the list after a read.
 */
using BatMobile.Database;
using BatMobile.Referentiel;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.FormTemplates.Audit
{
    [BatMobile.Database.DatabaseTable(DatabaseTableType.Standard)]
    [System.Serializable]
    [BatMobile.Referentiel.ReferentielTable]
    public class AuditFormTemplateGroup : DocumentBase
    {
        public string FormGroupId { get; set; }

        public string Name { get; set; }

        [JsonIgnore]
        [Column("ChildrenIdsBlob")]
        public string ChildrenIdsBlob { get; set; }

        [JsonProperty("ChildrenIds")]
        [Ignore]
        public List<string> ChildrenIds { get; set; }

        /// <summary>
        /// Leaves ChildrenIds null until OnDeserialized or Initialize sets it.
        /// </summary>
        public AuditFormTemplateGroup()
        {}

        public AuditFormTemplateGroup(string id) : base(id)
        {}

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // Gives JSON-loaded groups an empty child list instead of null.
            ChildrenIds = ChildrenIds ?? new List<string>();
        }

        public async override Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);
            // Call this before persisting, or the ChildrenIdsBlob column keeps its previous
            // contents.
            ChildrenIdsBlob = await serializer.SerializeAsync(ChildrenIds);
        }

        public async override Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);
            ChildrenIds = await serializer.DeserializeFromInternalObjectAsync<List<string>>(ChildrenIdsBlob);
        }
    }
}
