/*
 * Stores an export job as a database row and as JSON, holding its tags, status, progress, file
 * details and user messages, and finds the site context and display label the export is about. The
 * dictionary and lists are ignored by sqlite-net and mirrored into string blob columns.
 * BeforeSaving writes the blobs from the collections, and Initialize rebuilds the collections from
 * the blobs, replacing null with empty collections; the JSON deserialization hook does the same.
 * The Type tag selects the report kind read by GetReportType, GetContextAsync and
 * GetJobMainContextAsync, with the ExportGroupType tag as fallback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Export.Options;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Structure.Models;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Export.Jobs
{

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class ExportJob : DocumentBase, IExportTagContainer<ExportTag>
    {
        #region Properties
        /// <summary>
        /// Id of the ExportPipeline this job belongs to; GetContextAsync loads that pipeline by it
        /// and uses the pipeline's root id.
        /// </summary>
        [JsonProperty("ancestorId"), Column(nameof(AncestorId))]
        public string AncestorId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Equivalent to Tags property.
        /// This property is used for sqlite-net serialization.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(TagsBlob))]
        public string TagsBlob { get; set; }

        /// <summary>
        /// Used to proceed with an Export.
        /// </summary>
        [JsonProperty("Tags"), JsonConverter(typeof(DictionaryExportTagStringConverter)), Ignore]
        public Dictionary<ExportTag, string> Tags { get; set; }

        /// <summary>
        /// Set the output file extension 
        /// </summary>
        public ReportFileFormat FileFormat { get; set; }

        /// <summary>
        /// Size of the file in bytes.
        /// </summary>
        public long Length { get; set; }

        public ExportStatus ExportStatus { get; set; }

        /// <summary>
        /// % of Progress from 0 to 100.
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// Unique ID for azure blob.
        /// </summary>
        public string AzureBlobId { get; set; }

        public string DirectLink { get; set; }

        public bool IsVisible { get; set; }

        public DateTime DataFetchDate { get; set; }

        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Equivalent to FollowUp property.
        /// This property is used for sqlite-net serialization.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(FollowUpBlob))]
        public string FollowUpBlob { get; set; }

        /// <summary>
        /// Embedded list of messages for user.
        /// </summary>
        [JsonProperty("FollowUp"), Ignore]
        public List<string> FollowUp { get; set; }

        /// <summary>
        /// Equivalent to Dependencies property.
        /// This property is used for sqlite-net serialization.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(DependenciesBlob))]
        public string DependenciesBlob { get; set; }

        /// <summary>
        /// Embedded list of dependencies for user download.
        /// </summary>
        [JsonProperty("Dependencies"), Ignore]
        public List<string> Dependencies { get; set; }
        #endregion

        public ExportJob()
        {
        }

        public ExportJob(string id) : base(id)
        {
        }

        /// <summary>
        /// Runs after JSON deserialization so the three collections are not null when the JSON left
        /// them out; the database path gets the same result from Initialize.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            Tags = Tags ?? new Dictionary<ExportTag, string>();
            FollowUp = FollowUp ?? new List<string>();
            Dependencies = Dependencies ?? new List<string>();
        }

        /// <summary>
        /// Loads the parent pipeline by AncestorId. For a Custom report it tries the pipeline root
        /// id as a SiteGroup; otherwise, or when no SiteGroup is found, it tries the same id as a
        /// SiteModel. Returns null when the pipeline is missing or neither lookup finds anything.
        /// </summary>
        public async Task<IAffectationsSource> GetContextAsync()
        {
            IAffectationsSource context = null;

            var pipeline = await LazySerialization.GetAsync<ExportPipeline>(AncestorId).NoSync();
            if (pipeline != null)
            {
                var typeTag = this.GetTagFromContainer(ExportTag.Type);
                // TryParse fails on null or unknown text, and then only the SiteModel lookup below
                // runs.
                if (Enum.TryParse(typeTag, out Report report) && report == Report.Custom)
                {
                    context = await LazySerialization.GetAsync<SiteGroup>(pipeline.IdRoot).NoSync();
                }

                // Reached both by non-Custom reports and by a Custom report whose root id did not
                // load as a SiteGroup.
                if (context == null)
                {
                    context = await LazySerialization.GetAsync<BatMobile.Site.SiteModel>(pipeline.IdRoot).NoSync();
                }
            }

            return context;
        }

        /// <summary>
        /// The base runs first. The blobs are then refreshed from the live collections, because
        /// only the blob columns reach the table.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();

            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            // Only Tags uses Auto type-name handling, which writes type names where a value's
            // runtime type differs from its declared type. The lists use the default settings.
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;

            TagsBlob = await serializer.SerializeAsync(Tags, customSerializerSettings).NoSync();
            FollowUpBlob = await serializer.SerializeAsync(FollowUp).NoSync();
            DependenciesBlob = await serializer.SerializeAsync(Dependencies).NoSync();
        }

        /// <summary>
        /// Reverse of BeforeSaving after a row is read: each blob is deserialized into its
        /// collection, and a null result becomes an empty collection.
        /// </summary>
        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();

            var tags = await serializer.DeserializeFromInternalObjectAsync<Dictionary<ExportTag, string>>(TagsBlob).NoSync();
            Tags = tags ?? new Dictionary<ExportTag, string>();

            var followUp = await serializer.DeserializeFromInternalObjectAsync<List<string>>(FollowUpBlob).NoSync();
            FollowUp = followUp ?? new List<string>();

            var dependencies = await serializer.DeserializeFromInternalObjectAsync<List<string>>(DependenciesBlob).NoSync();
            Dependencies = dependencies ?? new List<string>();
        }

        /// <summary>
        /// Maps the Type tag to a report type through GetDefaultReportType. If that tag does not
        /// parse or gives no default, it parses the ExportGroupType tag instead, and returns null
        /// when neither yields a value. Example: with no Type tag and ExportGroupType
        /// "EntrepriseGroup", the result is ReportType.EntrepriseGroup.
        /// </summary>
        public ReportType? GetReportType()
        {
            ReportType? type = null;

            string reportTag = this.GetTagFromContainer(ExportTag.Type);
            if (Enum.TryParse(reportTag, out Report report))
            {
                type = report.GetDefaultReportType();
            }

            if (!type.HasValue)
            {
                string groupTag = this.GetTagFromContainer(ExportTag.ExportGroupType);
                if (!string.IsNullOrWhiteSpace(groupTag) && Enum.TryParse(groupTag, out ReportType reportType))
                {
                    type = reportType;
                }
            }

            return type;
        }


        /// <summary>
        /// Returns a short label for the job's subject. A Full report is labelled from its report
        /// kind, LotRoleGroup by the lot name or else the role name, and EntrepriseGroup by the
        /// entreprise name. BienGroup, GrilleGroup, ids that do not load and a missing report type
        /// all give an empty string.
        /// </summary>
        public async Task<string> GetJobMainContextAsync()
        {
            string reportTag = this.GetTagFromContainer(ExportTag.Type);
            bool reportComputed = Enum.TryParse(reportTag, out Report report);
            ReportType? type = GetReportType();
            if (type.HasValue)
            {
                switch (type)
                {
                    case ReportType.Full:
                        // If the Type tag did not parse, RapportReserves is used for the label.
                        return ReportType.Full.ValueToString(reportComputed ? report : Report.RapportReserves);
                    case ReportType.LotRoleGroup:
                        // The lot comes first; the role is tried only when no lot tag is set or
                        // the lot cannot be loaded.
                        string lotId = this.GetTagFromContainer(ExportTag.Lot);
                        if (!string.IsNullOrWhiteSpace(lotId)
                        && await LazySerialization.GetAsync<Site.Models.LotChantierModel>(lotId) is Site.Models.LotChantierModel lot)
                        {
                            return lot.Nom;
                        }

                        string roleId = this.GetTagFromContainer(ExportTag.Role);
                        if (!string.IsNullOrWhiteSpace(roleId)
                        && await LazySerialization.GetAsync<Site.Models.RoleChantierModel>(roleId) is Site.Models.RoleChantierModel role)
                        {
                            return role.Nom;
                        }

                        break;
                    case ReportType.EntrepriseGroup:
                        string entrepriseId = this.GetTagFromContainer(ExportTag.Entreprise);
                        if (!string.IsNullOrWhiteSpace(entrepriseId)
                        && await LazySerialization.GetAsync<Site.Models.EntrepriseModel>(entrepriseId) is Site.Models.EntrepriseModel entreprise)
                        {
                            return entreprise.Nom;
                        }

                        break;
                    case ReportType.BienGroup:
                        break;
                    case ReportType.GrilleGroup:
                        break;
                }
            }

            return string.Empty;
        }
    }
}
