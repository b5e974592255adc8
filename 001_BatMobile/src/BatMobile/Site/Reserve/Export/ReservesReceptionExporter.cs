/*
 * Exports reception reserve reports, including the lot variant, through the shared reserves
 * exporter. It builds a reception options view model that holds the site infos. Before exporting,
 * that view model loads the reception and collects its extra options, and the base export runs
 * only when collection succeeds. When options are filled, the comment, acceptance status,
 * signatories and reject reason go into an OprPV options DTO, and for Report.PVReceptionLot so do
 * the dates, lot, company and company contact.
 */
using BatMobile.Export.Options;
using BatMobile.Site.Infos;
using BatMobile.Site.Reserve.Export.Options;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.Export
{
    public class ReservesReceptionExporter : ReservesExporter
    {
        #region Fields
        private SiteInfosModel _siteInfos;
        #endregion

        #region Constructor
        public ReservesReceptionExporter(Report report, ReportRequestSource requestSource, ReservesExportContext rec, SiteInfosModel siteInfos) : base(report, requestSource, rec)
        {
            // Must be set before the view model is created, because CreateNewOptionsViewModel
            // passes _siteInfos to the new view model.
            _siteInfos = siteInfos;
            _reservesExportOptionsVM = CreateNewOptionsViewModel();
        }

        #endregion

        protected override ReserveExportsOptions GetNewExportsOptions()
        {
            return new OprPVExportsOptionsDto(new OprPVExportOptionsDto());
        }

        #region Private
        protected override ReservesExportOptionsViewModel CreateNewOptionsViewModel()
        {
            return new ReservesReceptionExportOptionsViewModel(_exportContext, _report, _siteInfos, _reportRequestSource);
        }

        protected override void FillOptionsForExport(ReserveExportOptions options)
        {
            base.FillOptionsForExport(options);

            // Base fields are filled first either way; the reception fields are copied only when
            // both the options and the view model are the reception types.
            if (options is OprPVExportOptionsDto exportOptions &&
                _reservesExportOptionsVM is ReservesReceptionExportOptionsViewModel exportOptionsVM)
            {
                exportOptions.Comment = exportOptionsVM.Comment;
                exportOptions.AcceptanceStatus = exportOptionsVM.SelectedAcceptanceStatus.Choice;
                exportOptions.SignatoryList = new SignatoriesDto
                {
                    SignatoriesList = exportOptionsVM.Signatories.Select(s => s.Model).ToList()
                };
                exportOptions.RejectReason = exportOptionsVM.RejectReason;
                if (_report == Report.PVReceptionLot)
                {
                    // Unset dates are sent as DateTime.MinValue instead of being left empty, and
                    // with no lot selected LotId and EntrepriseId become null.
                    exportOptions.EffectiveDate = exportOptionsVM.EffectiveDate ?? System.DateTime.MinValue;
                    exportOptions.Deadline = exportOptionsVM.Deadline ?? System.DateTime.MinValue;
                    exportOptions.LotId = exportOptionsVM.SelectedLotEntreprise?.TacheId;
                    exportOptions.EntrepriseId = exportOptionsVM.SelectedLotEntreprise?.EntrepriseId;
                    exportOptions.EntrepriseContact = exportOptionsVM.EntrepriseSignatory.Contact;
                }
            }
        }

        public override async Task ExportReservesAsync()
        {
            // Does nothing if the view model is not the reception type, and a false result from
            // collecting the reception options skips the export.
            if (_reservesExportOptionsVM is ReservesReceptionExportOptionsViewModel rreovm)
            {
                await rreovm.LoadReceptionAsync();
                var receptionProcessResult = await rreovm.CollectReceptionExportOptionsAsync();
                if (receptionProcessResult)
                {
                    await base.ExportReservesAsync();
                }
            }
        }
        #endregion
    }
}
