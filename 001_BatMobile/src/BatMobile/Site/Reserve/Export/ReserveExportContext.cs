/*
 * Export context for a single reserve. It passes a null container to the base and keeps the
 * reserve, which may be null, in a settable property.
 */
using BatMobile.Export.Options;
using System;

namespace BatMobile.Site.Reserve.Export
{
    public class ReserveExportContext : ReservesExportContext
    {
        public const string ReserveFilterId = "ReserveIdFieldId";

        public Base.ReserveModelBase? Reserve { get; set; }

        public ReserveExportContext ( ReserveAccessServiceBase accessService, SiteModel site, Base.ReserveModelBase? reserve,
        Func<Report, bool>? canExport = null )
        : base ( accessService, site, null, canExport )
        {
            Reserve = reserve;
        }
    }
}
