/*
 * Gives ReportFileFormat values display text and a view-model wrapper whose ToString shows that
 * text. It also builds the list of formats offered for export. That list is every enum member
 * minus CSV and Excel, so only the remaining formats reach a picker.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Export.Options
{
    public static class ReportFileFormatExtensions
    {
        /// <summary>
        /// Excel and CSV share the reportExcel wording; any other member without a case gets an
        /// empty string.
        /// </summary>
        public static string ValueToString(this ReportFileFormat reportFileFormat)
        {
            switch (reportFileFormat)
            {
                case ReportFileFormat.Word: return BatMobile.Wording.Business.reportWord;
                case ReportFileFormat.PDF: return BatMobile.Wording.Business.reportPDF;
                case ReportFileFormat.Excel: 
                case ReportFileFormat.CSV:
                    return BatMobile.Wording.Business.reportExcel;
            }
            return string.Empty;
        }

        public static ReportFileFormatViewModel ToViewModel(this ReportFileFormat reportFileFormat)
        {
            return new ReportFileFormatViewModel(reportFileFormat);
        }

        public static IEnumerable<ReportFileFormat> GetAvailableReportFileFormats()
        {
            var formats = new List<ReportFileFormat>
            {
                ReportFileFormat.CSV,
                ReportFileFormat.Excel
            };

            // Except works as a set difference, so each remaining value appears once, in the order
            // Enum.GetValues returns them. A newly added enum member shows up here unless it is
            // also put in the excluded list.
            return Enum.GetValues(typeof(ReportFileFormat)).Cast<ReportFileFormat>().Except(formats);
        }
    }

    public class ReportFileFormatViewModel
    {
        public ReportFileFormat ReportFileFormat { get; set; }

        public ReportFileFormatViewModel(ReportFileFormat reportFileFormat)
        {
            ReportFileFormat = reportFileFormat;
        }

        public override string ToString()
        {
            return ReportFileFormat.ValueToString();
        }
    }

}
