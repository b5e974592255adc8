/*
 * Holds the pipeline behind an export job, stored both as a SQLite row and as JSON. JSON writes
 * Options and Tags under their own names, while SQLite ignores them and keeps the string columns
 * OptionsBlob and TagsBlob, which JSON skips. IdRoot is the site root id that the GED export uses
 * to group and route jobs.
 */
using BatMobile.Export.Options;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Skeleton.Model;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace BatMobile.Export.Jobs
{
    public class ExportPipeline : DocumentBase, IExportTagContainer<ExportPipelineTag>
    {
        public String Name { get; set; }

        public DateTime Date { get; set; }

        public String Username { get; set; }

        public String ExporterVersion { get; set; }

        public String IdRoot { get; set; }
        
        [JsonConverter(typeof(ReportNullConverter))]
        public Report ExportType { get; set; }

        [JsonIgnore]
        [Column("OptionsBlob")]
        public string OptionsBlob { get; set; }

        [JsonProperty("Options")]
        [Ignore]
        public IExportsOptions Options { get; set; }

        [JsonIgnore]
        [Column("TagsBlob")]
        public string TagsBlob { get; set; }

        /// <summary>
        /// TypeNameHandling.Auto writes a type name only where the runtime type differs from the
        /// declared one.
        /// </summary>
        [JsonProperty("Tags", TypeNameHandling = TypeNameHandling.Auto)]
        [Ignore]
        public Dictionary<ExportPipelineTag, String> Tags { get; set; }

        /// <summary>
        /// Copies identity, revision and content fields from another pipeline. Options and Tags are
        /// assigned by reference, so both pipelines then share the same objects.
        /// </summary>
        public void Clone(ExportPipeline exportPipeline)
        {
            Id = exportPipeline.Id;
            Revision = exportPipeline.Revision;
            DateRevision = exportPipeline.DateRevision;
            LastEditor = exportPipeline.LastEditor;

            ActionFlag = exportPipeline.ActionFlag;
            Version = exportPipeline.Version;

            Name = exportPipeline.Name;
            Date = exportPipeline.Date;
            Username = exportPipeline.Username;
            Options = exportPipeline.Options;
            ExporterVersion = exportPipeline.ExporterVersion;

            IdRoot = exportPipeline.IdRoot;
            ExportType = exportPipeline.ExportType;

            Tags = exportPipeline.Tags;
        }

        public ExportPipeline() { }
    }
}
