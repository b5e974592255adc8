/*
 * Sets up a reserves exporter for the fiche reserve report, whose options view model is built from
 * the export context and request source.
 */
namespace BatMobile.Site.Reserve.Export
{
    public class ReservesFicheExporter : ReservesExporter
    {
        public ReservesFicheExporter(Options.ReportRequestSource requestSource, ReservesExportContext rec)
          : base(global::BatMobile.Export.Options.Report.FicheReserve, requestSource, rec)
        {
            // Set after the base constructor has run, using the override below.
            _reservesExportOptionsVM = CreateNewOptionsViewModel();
        }

        protected override ReservesExportOptionsViewModel CreateNewOptionsViewModel() => new ReservesFicheExportOptionsViewModel(_exportContext, _reportRequestSource);
    }
}
