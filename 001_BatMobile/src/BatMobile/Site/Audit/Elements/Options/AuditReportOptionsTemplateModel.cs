/*
 * Report options template for audits that adds, per audit form id, the ordered list of column ids
 * to export, plus a flag for skipping empty columns. The dictionary travels in JSON as
 * "AuditFormColumns" but is stored in SQLite as AuditFormColumnsBlob. BeforeSaving fills the blob
 * after the base class's own step, and Initialize restores the dictionary after the base's step,
 * falling back to an empty one. The model is addressed at the referentielservices/reportoptions
 * path, and its documents go through an audit-specific service.
 */
using BatMobile.SDK.Serialization;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Audit.Export;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Database;
using BatMobile.Referentiel;
using BatMobile.Utils;
using SQLite;

namespace BatMobile.Site.Audit.Elements.Options
{
    [Serializable, DatabaseTable(DatabaseTableType.Standard), ReferentielTable]
    public class AuditReportOptionsTemplateModel : ReportOptionsTemplateModel
    {
        [Column("AuditFormColumnsBlob"), JsonIgnore]
        public string AuditFormColumnsBlob { get; set; }

        /// <summary>
        /// TypeNameHandling.None keeps type names out of this property's JSON.
        /// </summary>
        [JsonProperty("AuditFormColumns", TypeNameHandling = TypeNameHandling.None), Ignore]
        public Dictionary<string, List<string>> AuditFormColumns { get; set; }

        public bool CanSkipEmptyColumns { get; set; }

        /// <summary>
        /// The parameterless constructor leaves AuditFormColumns null; it becomes non-null only
        /// through JSON deserialization or Initialize.
        /// </summary>
        public AuditReportOptionsTemplateModel()
        {

        }

        public AuditReportOptionsTemplateModel(string id) : base(id)
        {
            AuditFormColumns = new Dictionary<string, List<string>>();
            CanSkipEmptyColumns = false;
        }

        [OnDeserialized]
        private new void OnDeserialized(System.Runtime.Serialization.StreamingContext c)
        {
            AuditFormColumns = AuditFormColumns ?? new Dictionary<string, List<string>>();
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);
            AuditFormColumnsBlob = await serializer.SerializeAsync(AuditFormColumns).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);
            var deserializedObject = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, List<string>>>(AuditFormColumnsBlob).NoSync();
            this.AuditFormColumns = deserializedObject ?? new Dictionary<string, List<string>>();
        }

        public override string GetWebServiceRelativeURI() => SDK.Utils.UrlBuilder.Combine("/referentielservices/", "reportoptions");

        public override DocumentBaseService GetDocumentService() => new AuditReportOptionsTemplateService(this);
    }
}
