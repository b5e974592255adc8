/*
 * Maps report column options to labels, export widths, fonts and alignment, and translates audit
 * list column ids into report column tags. It also builds the per-form column selection saved in
 * an audit report template. Labels come from the Wording resources, and titles reuse the plain
 * labels except where a dedicated header is defined. GetReportColumnIndex places a tag in a fixed
 * report order, and GetAvailableColumnOptions filters the options against a form template's
 * enabled fields.
 */
using BatMobile.Export.Options;
using BatMobile.Resources;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Site.Audit.Elements.Options
{
    public static class ColumnOptionExtensions
    {
        /// <summary>
        /// Returns the localized label of an option; None and any option without a case return an
        /// empty string.
        /// </summary>
        public static string ValueToString(this ReportColumnOption columnOption)
        {
            switch (columnOption)
            {
                case ReportColumnOption.Number:
                    return Wording.Skeleton.numberLitteral;
                case ReportColumnOption.Photo:
                    return Wording.Business.photoReportColumn;
                case ReportColumnOption.Photos:
                    return Wording.Business.photos;
                case ReportColumnOption.Plan:
                    return Wording.Business.planTitle;
                case ReportColumnOption.Emetteur:
                    return Wording.Business.issuer;
                case ReportColumnOption.CreationDate:
                    return Wording.Business.creationDate;
                case ReportColumnOption.State:
                    return Wording.Business.status;
                case ReportColumnOption.LotEntreprise:
                    return Wording.Business.lotentrepriseTitle;
                case ReportColumnOption.Group:
                    return Wording.Audit.group;
                case ReportColumnOption.Form:
                    return Wording.Audit.formTitle;
                case ReportColumnOption.Type:
                    return Wording.Audit.type;
                case ReportColumnOption.Measure:
                    return Wording.Audit.measure;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Header text for exported columns. CreationDate and Number use their own wording, Photo a
        /// fixed single-character string, and LotEntreprise the lot and company titles on two
        /// lines; every other option falls back to ValueToString.
        /// </summary>
        public static string ValueToTitleString(this ReportColumnOption columnOption)
        {
            switch (columnOption)
            {
                case ReportColumnOption.CreationDate:
                    return Wording.Business.creation;
                case ReportColumnOption.Number:
                    return Wording.Skeleton.numberUppercase;
                case ReportColumnOption.Photo:
                    return "\uE2CE";
                case ReportColumnOption.LotEntreprise:
                    return Wording.Business.lotTitle + "\n" + Wording.Business.entrepriseTitle;
                default:
                    return ValueToString(columnOption);
            }
        }

        /// <summary>
        /// Any id without a case, MeasureDoubleColumnId included, is returned unchanged.
        /// </summary>
        public static string GetReportColumnIdFromVisualColumn(this string mobileColumnId)
        {
            switch (mobileColumnId)
            {
                case ElementsList.Columns.AuditDataListColumn.NumberColumnId:
                    return Export.Columns.ColumnTags.NumberTag;
                case ElementsList.Columns.AuditDataListColumn.PlanColumnId:
                    return Export.Columns.ColumnTags.SectionTag;
                case ElementsList.Columns.AuditDataListColumn.GroupColumnId:
                    return Export.Columns.ColumnTags.GroupTag;
                case ElementsList.Columns.AuditDataListColumn.FormColumnId:
                    return Export.Columns.ColumnTags.FormTag;
                case ElementsList.Columns.AuditDataListColumn.TypeColumnId:
                    return Export.Columns.ColumnTags.TypeTag;
                case ElementsList.Columns.AuditDataListColumn.MeasureColumnId:
                    return Export.Columns.ColumnTags.MeasureTag;
                case ElementsList.Columns.AuditDataListColumn.IssuerNameColumnId:
                    return Export.Columns.ColumnTags.IssuerTag;
                case ElementsList.Columns.AuditDataListColumn.CreationDateColumnId:
                    return Export.Columns.ColumnTags.CreationDateTag;
                case ElementsList.Columns.AuditDataListColumn.StateColumnId:
                    return Export.Columns.ColumnTags.StateTag;
                default:
                    return mobileColumnId;
            }
        }

        public static int GetReportColumnIndex(this string columnId)
        {
            // An entry's position in this list is the index returned for it.
            List<string> list = new List<string>
            {
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.Number),
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.Photo),
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.Photos),
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.State),
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.Plan),
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.Group),
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.Form),
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.Type),
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.Measure),
                "LotFieldId",
                "EntrepriseFieldId",
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.LotEntreprise),
                "IntituleFieldId",
                "DateButoirFieldId",
                "EtapeFieldId",
                "ObservationFieldId",
                "LocalisationFieldId",
                null,
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.Emetteur),
                Export.Columns.ColumnTags.GetReportColumnTag(ReportColumnOption.CreationDate)
            };
            // An unknown id is swapped for null and so gets the index of the null entry rather
            // than -1. For example, "IntituleFieldId" gives 12, while both "Foo" and a null id
            // give 17, between LocalisationFieldId and the issuer tag. If two entries were equal,
            // IndexOf would return the first.
            return list.IndexOf(list.Contains(columnId) ? columnId : null);
        }

        public static ColumnOptionViewModel ToViewModel(this ReportColumnOption columnOption) => new ColumnOptionViewModel(columnOption);

        public static IEnumerable<ReportColumnOption> GetAvailableColumnOptions(IFormTemplate template)
        {
            // Skip(1) drops the first value Enum.GetValues returns, and Enum.GetValues lists
            // values by their numeric order.
            var availableColumns = new List<ReportColumnOption>(Enum.GetValues(typeof(ReportColumnOption)).Cast<ReportColumnOption>().Skip(1));
            // The combined LotEntreprise column needs both the company and the lot field enabled
            // on the form; if either is disabled, the option is removed.
            if (!template.IsFieldEnabled("EntrepriseFieldId")
                || !template.IsFieldEnabled("LotFieldId"))
            {
                availableColumns.Remove(ReportColumnOption.LotEntreprise);
            }
            return availableColumns;
        }

        public static void ImportOptionInTemplate(this AuditReportOptionsTemplateModel template, IEnumerable<Export.Options.AuditFormTemplateColumnsViewModel> options)
        {
            // Requires a non-null AuditFormColumns. Clearing first makes the template hold exactly
            // the forms in options, and a form id repeated in options makes Add throw
            // ArgumentException.
            template.AuditFormColumns.Clear();
            foreach (var aftVM in options)
            {
                template.AuditFormColumns.Add(aftVM.AuditFormTemplate.Id, new List<string>());
                // Keeps the order of ColumnOptions, not the order of selection. Field options
                // store their field id, and all other options store their report column tag.
                template.AuditFormColumns[aftVM.AuditFormTemplate.Id].AddRange(
                    aftVM.ColumnOptions
                            .Where(co => aftVM.SelectedColumnOptions.Contains(co))
                            .Select(co => (co as FieldColumnOptionViewModel)?.Field.Id ?? Export.Columns.ColumnTags.GetReportColumnTag(co.ColumnOption))
                );
            }
        }

        /// <summary>
        /// Number, Photo, Photos, CreationDate and Type get pixel widths from ColumnOptionFactory;
        /// every other option takes one star unit of the remaining width.
        /// </summary>
        public static ReportGridLength GetColumnLengthForExport(this ReportColumnOption column)
        {
            switch (column)
            {
                case ReportColumnOption.Number:
                    return new ReportGridLength(Export.Columns.ColumnOptionFactory.IdColumnWidth, ReportGridUnitType.Pixel);
                case ReportColumnOption.Photo:
                    return new ReportGridLength(Export.Columns.ColumnOptionFactory.PhotoColumnWidth, ReportGridUnitType.Pixel);
                case ReportColumnOption.Photos:
                    return new ReportGridLength(Export.Columns.ColumnOptionFactory.PhotosColumnWidth, ReportGridUnitType.Pixel);
                case ReportColumnOption.CreationDate:
                    return new ReportGridLength(Export.Columns.ColumnOptionFactory.DateColumnWidth, ReportGridUnitType.Pixel);
                case ReportColumnOption.Type:
                    return new ReportGridLength(Export.Columns.ColumnOptionFactory.TypeColumnWidth, ReportGridUnitType.Pixel);
                default:
                    return new ReportGridLength(1, ReportGridUnitType.Star);
            }
        }

        /// <summary>
        /// Photo is the only option given a font name; all others return null.
        /// </summary>
        public static string GetColumnFont(this ReportColumnOption column)
        {
            switch (column)
            {
                case ReportColumnOption.Photo:
                    return "Segoe UI Symbol";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The switch has only a default case, so every option is centred.
        /// </summary>
        public static Export.Columns.JustificationValues GetJustificationForExport(this ReportColumnOption column)
        {
            switch (column)
            {

                default:
                    return Export.Columns.JustificationValues.Center;
            };
        }
    }
}
