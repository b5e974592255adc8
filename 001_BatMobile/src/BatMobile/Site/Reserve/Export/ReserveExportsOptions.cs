/*
 * Top-level reserve exports options, serialised as ReserveExportsOptionsDto. It pairs one export
 * options object with an optional list of export groups.
 */
using BatMobile.Export;
using BatMobile.Export.Options;
using Newtonsoft.Json;
using System.Collections.Generic;

#nullable enable

namespace BatMobile.Site.Reserve.Export
{
    [System.Serializable]
#pragma warning disable CS0618 // Type or member is obsolete
    [BatMobile.SDK.Serialization.SerialTypeName ( "ReserveExportsOptionsDto" )]
#pragma warning restore CS0618 // Type or member is obsolete
    public class ReserveExportsOptions : ExportsOptionsBase, IExportTagContainer<ExportTag>
    {
        [JsonProperty("ExportGroups", ItemTypeNameHandling = TypeNameHandling.None)]
        public List<ExportGroup>? ExportGroups { get; set; }

        public ReserveExportsOptions ( )
        {
            // A new instance never starts without options. Subclasses overwrite this with their
            // own options type.
            ExportOptions = new ReserveExportOptions ( );
        }

        public ReserveExportsOptions ( ReserveExportOptions options )
        : base ( options )
        {
        }

        /// <summary>
        /// Returns null when ExportOptions is null or is not a ReserveExportOptions, instead of
        /// throwing.
        /// </summary>
        public ReserveExportOptions? GetReserveExportOptions ( ) => ExportOptions as ReserveExportOptions;
    }
}
