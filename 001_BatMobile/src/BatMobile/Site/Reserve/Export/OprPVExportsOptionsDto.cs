/*
 * Reserve exports options that start a new instance with OPR-specific option fields. The other
 * constructor passes the given options to the base.
 */
using BatMobile.Export;

namespace BatMobile.Site.Reserve.Export
{
    [System.Serializable]
    public class OprPVExportsOptionsDto : ReserveExportsOptions, IExportTagContainer<ExportTag>
    {
        public OprPVExportsOptionsDto ( )
        {
            // This replaces the plain ReserveExportOptions that the base constructor has already
            // assigned.
            ExportOptions = new OprPVExportOptionsDto ( );
        }

        public OprPVExportsOptionsDto ( OprPVExportOptionsDto exportOptions )
        : base ( exportOptions )
        {
        }
    }
}
