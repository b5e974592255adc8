/*
 * Defines the settings for an audit export and a container that carries one such settings object.
 * The settings cover which document parts to include, photo count, compression, page breaks,
 * columns and filters keyed by name, wordings, table orientation, split and sort choices. Json.NET
 * writes the values of Filters and Wordings with type names when needed, so filter subclasses keep
 * their runtime type when read back. The container's parameterless constructor sets ExportOptions
 * to a fresh options object, and GetAuditExportOptions casts ExportOptions back to this type.
 */
using BatMobile.Export;
using BatMobile.Export.Filters;
using BatMobile.Export.Options;
using BatMobile.Site.Audit.Elements.Options;
using BatMobile.Site.Reserve.Export.Options;
using Organization = BatMobile.Site.Audit.Elements.Options.Organization;
using BatMobile.Skeleton.Users;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;

namespace BatMobile.Site.Audit.Elements
{
    [Serializable]
    public class AuditExportOptionsDto : WordExportOptionsBase
    {
        public DocumentInclusions Inclusions { get; set; }

        public int PhotoCount { get; set; }

        public string Compression { get; set; }

        public bool HasPageBreak { get; set; }

        public bool ExtractCluster { get; set; }

        /// <summary>
        /// Type names are turned off for both the dictionary and its items, so each column list is
        /// read back as the declared ColumnOption type.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(ItemTypeNameHandling = Newtonsoft.Json.TypeNameHandling.None, TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None)]
        public Dictionary<string, List<ColumnOption>> Columns { get; set; }

        public Organization Organization { get; set; }

        /// <summary>
        /// Auto on items writes a type name for any FilterBase value whose runtime type differs
        /// from FilterBase, so derived filters deserialize as themselves.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(ItemTypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto, TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None)]
        public Dictionary<string, FilterBase> Filters { get; set; }

        public string SplitOptions { get; set; }

        public TableOrientation TableOrientation { get; set; }

        [Newtonsoft.Json.JsonProperty(ItemTypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto, TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None)]
        public Dictionary<string, string> Wordings { get; set; }

        public bool CanSkipEmptyColumns { get; set; }

        public string SortBy { get; set; }
    }


    [Serializable]
    public class AuditExportsOptionsDto : ExportsOptionsBase, IExportTagContainer<ExportTag>
    {
        public AuditExportsOptionsDto()
            : base()
        {
            ExportOptions = new AuditExportOptionsDto();
        }

        public AuditExportsOptionsDto(AuditExportOptionsDto options)
           : base(options)
        {
        }

        /// <summary>
        /// The cast uses "as", so this returns null when ExportOptions holds some other options
        /// type.
        /// </summary>
        public AuditExportOptionsDto GetAuditExportOptions() => ExportOptions as AuditExportOptionsDto;

    }
}
