/*
 * Turns ReportType values into long or short display text and wraps them for pickers. The long
 * label also depends on the Report: for FicheReserve, the Full, by-lot and by-company types take
 * their fiche wordings. For that reason, ReportTypeViewModel keeps the report beside the type and
 * passes it to ValueToString from ToString. ExportGroup only carries a ReportType.
 */
using System;
using BatMobile.SDK.Loc;
using BatMobile.Site.Audit.Elements.Options;
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Export.Options
{
    public static class ReportTypeExtensions
    {
        /// <summary>
        /// Only Full, LotRoleGroup and EntrepriseGroup vary with the report. For example,
        /// LotRoleGroup gives reportTypeFicheByLot for FicheReserve and reportTypeByLot for any
        /// other report. Unlisted types give an empty string.
        /// </summary>
        public static string ValueToString(this ReportType reportType, Report report)
        {
            switch (reportType)
            {
                case ReportType.Full:
                     return (report == Report.FicheReserve ? BatMobile.Wording.Business.reportTypeFicheFull : BatMobile.Wording.Business.reportTypeFull);
                case ReportType.LotRoleGroup:
                    return (report == Report.FicheReserve ? BatMobile.Wording.Business.reportTypeFicheByLot : BatMobile.Wording.Business.reportTypeByLot);
                case ReportType.EntrepriseGroup:
                    return (report == Report.FicheReserve ? BatMobile.Wording.Business.reportTypeFicheByCompany : BatMobile.Wording.Business.reportTypeByCompany);
                case ReportType.BienGroup:
                    return BatMobile.Wording.Business.reportTypeByBien;
                case ReportType.GrilleGroup:
                    return BatMobile.Wording.Business.reportTypeByGrille;
                case ReportType.Single:
                    return BatMobile.Wording.Business.reportTypeSingle;
            }
            return string.Empty;
        }
        

        /// <summary>
        /// BienGroup and GrilleGroup have no short wording and reuse their long text; the other
        /// four types use short variants.
        /// </summary>
        public static string ValueToShortString(this ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.Full:
                    return Wording.Business.reportTypeFullShort;
                case ReportType.LotRoleGroup:
                    return Wording.Business.reportTypeByLotShort;
				case ReportType.EntrepriseGroup:
					return Wording.Business.reportTypeByCompanyShort;
				case ReportType.BienGroup:
					return Wording.Business.reportTypeByBien;
				case ReportType.GrilleGroup:
					return Wording.Business.reportTypeByGrille;
                case ReportType.Single:
                    return Wording.Business.reportTypeSingleShort;
            }
            return string.Empty;
        }


        public static ReportTypeViewModel ToViewModel(this ReportType reportType, Report report)
        {
            return new ReportTypeViewModel(reportType, report);
        }
    }

    public class ReportTypeViewModel
    {
        /// <summary>
        /// Set only by the constructor and used here only to choose the label in ToString, so
        /// changing ReportType later still labels it for the original report.
        /// </summary>
        protected Report _report;
        public ReportType ReportType { get; set; }

        public ReportTypeViewModel(ReportType reportType, Report report)
        {
            _report = report;
            ReportType = reportType;
        }

        public override string ToString()
        {
            return ReportType.ValueToString(_report);
        }
    }

    public class ExportGroup
    {
        public ReportType Type { get; set; }

        public ExportGroup(ReportType type)
        {
            Type = type;
        }
    }
}
