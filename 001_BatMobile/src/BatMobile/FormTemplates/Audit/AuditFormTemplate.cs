/*
 * Maps an audit form template both to a SQLite row and to JSON. The template's fields and name
 * live in a wrapped FormTemplate, and the other settings sit on the class itself. Each list
 * property is stored in SQLite as a serialized string column, and JSON skips those string columns.
 * BeforeSaving must run before a write so the blob columns match the lists. Initialize must run
 * after a read so the lists are rebuilt from those blobs. After JSON deserialization, null lists
 * are replaced with empty ones.
 */
using BatMobile.Database;
using BatMobile.Referentiel;
using BatMobile.Skeleton.Model;
using BatMobile.SDK.Serialization;
using SolbeRia.Forms.Core.Fields;
using Newtonsoft.Json;
using SolbeRia.Forms.Core.Forms;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.Serialization;

namespace BatMobile.FormTemplates.Audit
{
    [BatMobile.Database.DatabaseTable(DatabaseTableType.Standard)]
    [System.Serializable]
    [BatMobile.Referentiel.ReferentielTable]
    public class AuditFormTemplate : DocumentBase
    {
        /// <summary>
        /// Backing object for Fields, Name and EnabledFields. It is created in both constructors,
        /// so those properties never read a null holder.
        /// </summary>
        protected FormTemplate _formTemplate;

        /// <summary>
        /// Serialized form of Fields for the database. It is refreshed only in BeforeSaving and
        /// read back only in Initialize.
        /// </summary>
        [JsonIgnore]
        [Column("FieldsBlob")]
        public string FieldsBlob { get; set; }

        /// <summary>
        /// ObjectCreationHandling.Replace makes Json.NET assign a new collection through the setter
        /// instead of adding items to the current one.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        [Ignore]
        public IEnumerable<IField> Fields { get => _formTemplate.Fields; set => _formTemplate.Fields = value; }

        [JsonProperty("Name")]
        [Column("Name")]
        public string Name
        {
            get => _formTemplate.Name;
            set => _formTemplate.Name = value;
        }

        [JsonProperty("FormGroupId")]
        [Column("FormGroupId")]
        public string FormGroupId { get; set; }

        [JsonProperty("AuditShape")]
        [Column("AuditShape")]
        public AuditShape AuditShape { get; set; }

        [JsonProperty("Color")]
        [Column("Color")]
        public string Color { get; set; }

        [JsonProperty("Opacity")]
        [Column("Opacity")]
        public double Opacity { get; set; }

        [JsonIgnore]
        [Column("ColorsStatusBlob")]
        public string ColorsStatusBlob { get; set; }

        [JsonProperty("ColorsStatus")]
        [Ignore]
        public List<ColorStatus> ColorsStatus { get; set; }

        [JsonProperty("AuditStatusType")]
        [Column("AuditStatusType")]
        public AuditStatusType AuditStatusType { get; set; }

        [JsonIgnore]
        [Column("AuditFormTypesBlob")]
        public string AuditFormTypesBlob { get; set; }

        [JsonProperty("AuditFormTypes")]
        [Ignore]
        public List<AuditFormType> AuditFormTypes { get; set; }

        [JsonProperty("IsDisabled")]
        [Column("IsDisabled")]
        public bool IsDisabled { get; set; }

        [JsonProperty("IsDefault")]
        [Column("IsDefault")]
        public bool IsDefault { get; set; }

        [JsonIgnore]
        [Ignore]
        public IEnumerable<IField> EnabledFields => _formTemplate.EnabledFields;
        [JsonIgnore]
        [Ignore]
        public IFormTemplate FormTemplate => _formTemplate;

        /// <summary>
        /// Unlike the id constructor, this leaves ColorsStatus and AuditFormTypes null. They get
        /// filled later by OnDeserialized or Initialize.
        /// </summary>
        public AuditFormTemplate()
        {
            _formTemplate = new FormTemplate();
            // Defaults to full opacity. GetColorStatusFromId passes this value to the fallback
            // colour.
            Opacity = 1.0d;
        }

        public AuditFormTemplate(string id): base(id)
        {
            _formTemplate = new FormTemplate();
            Opacity = 1.0d;
            ColorsStatus = new List<ColorStatus>();
            AuditFormTypes = new List<AuditFormType>();
        }

        /// <summary>
        /// Runs after deserialization and replaces any list left null with an empty one, so later
        /// callers can enumerate without checks.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            ColorsStatus = ColorsStatus ?? new List<ColorStatus>();
            AuditFormTypes = AuditFormTypes ?? new List<AuditFormType>();
            Fields = Fields ?? new List<IField>();
        }

        /// <summary>
        /// Calls the base first, then turns each list into its blob column. If a list changes after
        /// this call, the change is not in the saved blobs.
        /// </summary>
        public async override Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            FieldsBlob = await serializer.SerializeAsync(Fields);
            ColorsStatusBlob = await serializer.SerializeAsync(ColorsStatus);

            AuditFormTypesBlob = await serializer.SerializeAsync(AuditFormTypes);
        }

        /// <summary>
        /// The reverse of BeforeSaving. It overwrites the in-memory lists with whatever the
        /// serializer rebuilds from the three blob columns.
        /// </summary>
        public async override Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            Fields = await serializer.DeserializeFromInternalObjectAsync<IEnumerable<IField>>(FieldsBlob);
            ColorsStatus = await serializer.DeserializeFromInternalObjectAsync<List<ColorStatus>>(ColorsStatusBlob);

            AuditFormTypes = await serializer.DeserializeFromInternalObjectAsync<List<AuditFormType>>(AuditFormTypesBlob);
        }

        public bool AvailableForType(AuditFormType type)
        {
            // Returns false when AuditFormTypes is null or does not hold the type.
            return AuditFormTypes?.Contains(type) ?? false;
        }

        public ColorStatus GetColorStatusFromId(string statusId)
        {
            // Returns the first entry whose Id equals statusId. If the list is null or nothing
            // matches, it builds a default from Color and Opacity. For example, with ColorsStatus
            // null, the result is the default built from the template's own Color at Opacity 1.0.
            return ColorsStatus?.FirstOrDefault(cs => cs.Id == statusId) ?? ColorStatus.GetDefaultColorStatus(Color, Opacity);
        }
    }
}
