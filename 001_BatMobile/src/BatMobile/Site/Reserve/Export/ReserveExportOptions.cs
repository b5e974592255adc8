/*
 * Holds the Word export settings for reserves and is serialised under the type name
 * ReserveExportOptionsDto. It covers what the document includes, its layout, grouping, splitting
 * and sorting, and keyed filters and wordings.
 */
using BatMobile.Export;
using BatMobile.Export.Filters;
using BatMobile.Export.Options;
using Newtonsoft.Json;
using System.Collections.Generic;

#nullable enable

namespace BatMobile.Site.Reserve.Export
{
    using BatMobile.Site.Reserve.Export.Options;

    [System.Serializable]
#pragma warning disable CS0618 // Type or member is obsolete
    [BatMobile.SDK.Serialization.SerialTypeName ( "ReserveExportOptionsDto" )]
#pragma warning restore CS0618 // Type or member is obsolete
    public class ReserveExportOptions : WordExportOptionsBase
    {
        public DocumentInclusions Inclusions { get; set; }
        
        public int PhotoCount { get; set; }

        public string Compression { get; set; }
        
        /// <summary>
        /// Column items are written without type names, so each one is read back as the declared
        /// ColumnOption type.
        /// </summary>
        [JsonProperty("Columns", ItemTypeNameHandling = TypeNameHandling.None)]
        public List<ColumnOption>? Columns { get; set; }

        /// <summary>
        /// The dictionary itself carries no type name. Each filter value gets one when its runtime
        /// type differs from FilterBase, so filter subclasses keep their type through a round trip.
        /// </summary>
        [JsonProperty("Filters", TypeNameHandling = TypeNameHandling.None, ItemTypeNameHandling = TypeNameHandling.Auto)]
        public Dictionary<string, FilterBase>? Filters { get; set; }

        [JsonProperty("Wordings", TypeNameHandling = TypeNameHandling.None, ItemTypeNameHandling = TypeNameHandling.Auto)]
        public Dictionary<string, string>? Wordings { get; set; }

        public bool HasPageBreak { get; set; }

        public bool ExtractCluster { get; set; }

        public bool GroupByPlan { get; set; }

        public string? SplitOptions { get; set; }

        public string? SortBy { get; set; }

        /// <summary>
        /// SignatoryList is separate from the Signatories set that the OBVOBEX options subclass
        /// adds.
        /// </summary>
        public SignatoriesDto? SignatoryList { get; set; }
    }
}
