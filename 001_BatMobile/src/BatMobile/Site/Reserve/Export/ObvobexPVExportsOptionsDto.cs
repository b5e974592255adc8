using BatMobile.Export;

namespace BatMobile.Site.Reserve.Export
{
    /// <summary>
    /// Wraps the handover record options so a fresh instance always carries the OBVOBEX-specific
    /// options type.
    /// </summary>
    [System.Serializable]
    public class ObvobexPVExportsOptionsDto : ReserveExportsOptions, IExportTagContainer<ExportTag>
    {
        public ObvobexPVExportsOptionsDto ( )
        {
            ExportOptions = new ObvobexPVExportOptionsDto ( );
        }

        /// <summary>
        /// Keeps the options object passed by the caller instead of creating a new one.
        /// </summary>
        public ObvobexPVExportsOptionsDto ( ObvobexPVExportOptionsDto exportOptions )
        : base ( exportOptions )
        {
        }
    }
}
