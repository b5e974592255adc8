/*
 * Export context for reserves. It carries the access service, the site and the container part, and
 * passes an optional Report predicate on to ExportContextBase.
 */
using BatMobile.Export;
using BatMobile.Site.Decoupage.Model;
using System;

namespace BatMobile.Site.Reserve.Export
{
    public class ReservesExportContext : ExportContextBase
    {
        public ReserveAccessServiceBase AccessService { get; set; }
        public SiteModel                Site          { get; set; }
        /// <summary>
        /// Container can be null, because ReserveExportContext always passes null here.
        /// </summary>
        public PartBaseModel            Container     { get; set; }

        public ReservesExportContext ( ReserveAccessServiceBase accessService, SiteModel site, PartBaseModel container, Func <BatMobile.Export.Options.Report , bool> canExport = null )
        : base ( canExport )
        {
            AccessService =  accessService;
            Site =  site;
            Container =  container;
        }
    }
}
