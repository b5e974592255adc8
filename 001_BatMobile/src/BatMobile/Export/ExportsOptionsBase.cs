using BatMobile.Export.Jobs;
using BatMobile.Export.Options;
using BatMobile.SDK.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BatMobile.Export
{
    /// <summary>
    /// Inherit this class to create a new export
    /// Inherit <see cref="ExportOptionsBase"/> to add new export filters (e.g. date range)
    /// <para>Next step: <see cref="IExportService{T}"/></para>
    /// </summary>
    public abstract class ExportsOptionsBase : IExportsOptions, IExportTagContainer<ExportTag>
    {
        /// <summary>
        /// Gets or sets the name of the exportation
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the file format
        /// </summary>
        public List<ReportFileFormat> Formats { get; set; }
        /// <summary>
        /// Tags are written with a dedicated converter and without type names, keeping the payload
        /// a plain map.
        /// </summary>
        [JsonProperty("Tags", TypeNameHandling = TypeNameHandling.None)]
        [JsonConverter(typeof(DictionaryExportTagStringConverter))]
        public Dictionary<ExportTag, string> Tags { get; set; }
        public virtual IExportOptions ExportOptions { get; set; }

        protected ExportsOptionsBase(IExportOptions options)
            : this()
        {
            ExportOptions = options;
        }

        /// <summary>
        /// Lists start empty, never null, so callers can add formats and tags directly.
        /// </summary>
        public ExportsOptionsBase()
        {
            Formats = new List<ReportFileFormat>();
            Tags = new Dictionary<ExportTag, string>();
        }
    }

    /// <summary>
    /// Carries the updated job raised by ExportPipelinesFetchService.JobChanged.
    /// </summary>
    public class JobChangedEventArgs : EventArgs
    {
        public ExportJob Job { get; set; }

        public JobChangedEventArgs(ExportJob job)
        {
            Job = job;
        }
    }
}
