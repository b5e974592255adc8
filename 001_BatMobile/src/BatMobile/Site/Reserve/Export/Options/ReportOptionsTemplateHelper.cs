/*
 * Translates between the flags stored on a ReportOptionsTemplateModel and the file-format,
 * report-type and compression values used by the export. The getters take the options that
 * ReportOptionsHelper reports as available and keep those whose template flag is set. The two
 * ImportOptionInTemplate overloads work in the other direction: they rewrite the flags from the
 * view models the user picked. Apart from the template itself, nothing is stored between calls.
 */
using BatMobile.Export.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.Export.Options
{
    public static class ReportOptionsTemplateHelper
    {
        // -------- ReportFileFormats --------

        static bool IsReportFileFormatSelected(this ReportOptionsTemplateModel template, ReportFileFormat reportFileFormat)
        {
            // A format with no case here counts as unselected, so a new ReportFileFormat value
            // must be mapped here and in ImportOptionInTemplate.
            switch (reportFileFormat)
            {
                case ReportFileFormat.Word: return template.Word;
                case ReportFileFormat.PDF: return template.PDF;
                case ReportFileFormat.CSV: return template.CSV;
            }
            return false;
        }

        public static IEnumerable<ReportFileFormat> GetSelectedReportFileFormats(this ReportOptionsTemplateModel template)
        {
            // Output order follows GetAvailableReportFileFormats, not the template. A flag set for
            // a format that isn't available is ignored.
            var selectedOptions = ReportOptionsHelper.GetAvailableReportFileFormats().Where(r => template.IsReportFileFormatSelected(r)).ToList();
            // If no available format is flagged (for example Word, PDF and CSV all false), Word is
            // returned alone, so the result is never empty.
            if (!selectedOptions.Any())
            {
                selectedOptions.Add(ReportFileFormat.Word);
            }
            return selectedOptions;
        }

        public static void ImportOptionInTemplate(this ReportOptionsTemplateModel template, IEnumerable<ReportFileFormatViewModel> selectedOptions)
        {
            // Each flag is overwritten rather than merged, so a format absent from selectedOptions
            // is switched off. Duplicates in the input change nothing.
            template.Word = selectedOptions.Any(so => so.ReportFileFormat == ReportFileFormat.Word);
            template.PDF = selectedOptions.Any(so => so.ReportFileFormat == ReportFileFormat.PDF);
            template.CSV = selectedOptions.Any(so => so.ReportFileFormat == ReportFileFormat.CSV);
        }

        // -------- ReportTypes --------

        static bool IsReportTypeSelected(this ReportOptionsTemplateModel template, ReportType type)
        {
            // As for formats, an unmapped ReportType counts as unselected.
            switch (type)
            {
                case ReportType.Full: return template.Full;
                case ReportType.LotRoleGroup: return template.ByLots;
                case ReportType.EntrepriseGroup: return template.ByCompanies;
                case ReportType.BienGroup: return template.ByBiens;
                case ReportType.GrilleGroup: return template.ByGrilles;
                case ReportType.Single: return template.Single;
            }
            return false;
        }

        public static async Task<IEnumerable<ReportType>> GetSelectedReportTypesAsync(this ReportOptionsTemplateModel template, Report report, ReportRequestSource requestSource, ReserveAccessServiceBase accessService)
        {
            // Subcontractors get only the Full type, whatever the template flags or the report.
            if (Skeleton.Users.UserExtensions.IsSubcontractor(Skeleton.ApplicationServices.Session.CurrentUser))
            {
                return Skeleton.Utils.EnumerableTools.AsEnumerable(ReportType.Full);
            }

            // PVLivraison also ignores the template. Every other report, including
            // RapportReserves, goes through the default branch and is filtered.
            switch (report)
            {
                case Report.PVLivraison:
                    return Skeleton.Utils.EnumerableTools.AsEnumerable(ReportType.Full);

                case Report.RapportReserves:
                default:
                    // Unlike the file formats, there is no fallback here: if no available type is
                    // flagged, the result is empty.
                    return (await ReportOptionsHelper.GetAvailableTypesAsync(report, requestSource, accessService))
                    .Where(rt => template.IsReportTypeSelected(rt))
                    .ToList();
            }
        }

        public static void ImportOptionInTemplate(this ReportOptionsTemplateModel template, IEnumerable<ReportTypeViewModel> selectedOptions)
        {
            // The group types map to ByLots, ByCompanies, ByBiens and ByGrilles. ByUsers is not
            // written by this method.
            template.Full = selectedOptions.Any(so => so.ReportType == ReportType.Full);
            template.Single = selectedOptions.Any(so => so.ReportType == ReportType.Single);
            template.ByLots = selectedOptions.Any(so => so.ReportType == ReportType.LotRoleGroup);
            template.ByCompanies = selectedOptions.Any(so => so.ReportType == ReportType.EntrepriseGroup);
            template.ByBiens = selectedOptions.Any(so => so.ReportType == ReportType.BienGroup);
            template.ByGrilles = selectedOptions.Any(so => so.ReportType == ReportType.GrilleGroup);
        }

        // -------- Compression --------

        public static Compression GetSelectedCompression(this ReportOptionsTemplateModel template)
        {
            // This is a plain cast with no range check, so a stored int with no matching
            // Compression member comes back as an unnamed enum value.
            return (Compression)template.SelectedCompression;
        }
    }
}
