/*
 * Extends the reserve export options with an optional set of signatories, which ObvobexPVExporter
 * fills.
 */
using BatMobile.Site.Reserve.Export.Options;

#nullable enable

namespace BatMobile.Site.Reserve.Export
{
    [System.Serializable]
    public class ObvobexPVExportOptionsDto : ReserveExportOptions
    {
        public System.Collections.Generic.HashSet<Signatory>? Signatories { get; set; }
    }
}
