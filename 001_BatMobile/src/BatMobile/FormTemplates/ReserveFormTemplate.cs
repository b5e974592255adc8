/*
 * Wraps a form-library FormTemplate in a storable document. Name and Fields read and write
 * straight through to the wrapped template, so JSON (de)serialization fills it directly. For the
 * database, Fields is skipped and flattened into FieldsBlob instead. BeforeSaving fills the blob
 * and Initialize rebuilds Fields from it, so both must run around each save and load or the two
 * drift apart.
 */
using BatMobile.Database;
using BatMobile.Referentiel;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SolbeRia.Forms.Core.Forms;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.FormTemplates
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [ReferentielTable]
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ReserveFormTemplate :
        DocumentBase
    {
        #region FormTemplate pass through

        [JsonProperty]
        public string Name
        {
            get => _formTemplate.Name;
            set => _formTemplate.Name = value;
        }

        /// <summary>
        /// Database copy of Fields; it stays out of JSON because Fields itself is written there.
        /// </summary>
        [JsonIgnore]
        [Column("FieldsBlob")]
        public string FieldsBlob { get; set; }

        /// <summary>
        /// Replace makes the JSON reader assign a new collection through the setter instead of
        /// adding to the existing one.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        [Ignore]
        protected IEnumerable<SolbeRia.Forms.Core.Fields.IField> Fields
        {
            get => _formTemplate.Fields;
            set => _formTemplate.Fields = value;
        }
        #endregion

        [JsonIgnore]
        [Ignore]
        public SolbeRia.Forms.Core.Forms.IFormTemplate FormTemplate => _formTemplate;
        protected SolbeRia.Forms.Core.Forms.FormTemplate _formTemplate;

        /// <summary>
        /// The wrapped template must exist before any pass-through property is touched, including
        /// during deserialization.
        /// </summary>
        public ReserveFormTemplate()
        {
            _formTemplate = new SolbeRia.Forms.Core.Forms.FormTemplate();
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            // Base work runs first, then the current fields are serialized into the column that
            // gets saved.
            FieldsBlob = await serializer.SerializeAsync(Fields);
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            // Fields is replaced wholesale from the blob, discarding whatever the wrapped template
            // held before.
            Fields = await serializer.DeserializeFromInternalObjectAsync<IEnumerable<SolbeRia.Forms.Core.Fields.IField>>(FieldsBlob);
        }
    }
}
