/*
 * Builds the column descriptors used by the audit export, either from a built-in report column
 * option or from a form field. CreateFromColumn takes the title, length, font and alignment from
 * extension methods on the option, and takes the tag from ColumnTags. CreateFromFieldColumn picks
 * a width, a unit and an alignment from the field's runtime type and, for custom fields, from its
 * Id. It tags the column with the field's own Id.
 */
using PCLStorage;
using SQLite;

using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Fields.Lists;
using SolbeRia.Forms.Core.Fields.Custom;

using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Audit.Elements.Options;
using BatMobile.Export.Options;
using BatMobile.Export;

namespace BatMobile.Site.Audit.Elements.Export.Columns
{
    public static class ColumnOptionFactory
    {
        /// <summary>
        /// Fixed column widths; of these, only DateColumnWidth is read in this class, as a
        /// Pixel-unit width for date columns.
        /// </summary>
        public static readonly double IdColumnWidth = 240;
        public static readonly double PhotoColumnWidth = 150;
        public static readonly double PhotosColumnWidth = 1131;
        public static readonly double DateColumnWidth = 420;
        public static readonly double TypeColumnWidth = 300;

        public static ColumnOption CreateFromColumn(ReportColumnOption column, bool isNeeded)
        {
            return new ColumnOption(column.ValueToTitleString(),
                                    ColumnTags.GetReportColumnTag(column),
                                    column.GetColumnLengthForExport(),
                                    isNeeded,
                                    column.GetColumnFont(),
                                    cellsHorizontalAlignment: column.GetJustificationForExport().ToString());
        }

        public static ColumnOption CreateFromFieldColumn(IField field, bool isNeeded)
        {
            // Defaults for any field the switch does not match: a width of 1 in Star units,
            // centred.
            double minimumWidth = 1;
            ReportGridUnitType unitType = ReportGridUnitType.Star;
            JustificationValues justification = JustificationValues.Center;
            switch (field)
            {
                case CustomField customField:
                    // A custom field whose Id is not listed keeps the defaults, so the column is 1
                    // Star wide and centred.
                    switch (customField.Id)
                    {
                        case "LotFieldId":
                        case "EntrepriseFieldId":
                        case "EtapeFieldId":
                        case "LocalisationFieldId":
                            minimumWidth = 1; unitType = ReportGridUnitType.Star; break;

                        case "IntituleFieldId":
                            // A value of 2 gives this column twice the Star value of the 1-Star
                            // columns, and left alignment suits longer text.
                            minimumWidth = 2; unitType = ReportGridUnitType.Star; justification = JustificationValues.Left; break;

                        case "DateButoirFieldId":
                            minimumWidth = DateColumnWidth; unitType = ReportGridUnitType.Pixel; break;

                        case "ObservationFieldId":
                            minimumWidth = 1; unitType = ReportGridUnitType.Star; justification = JustificationValues.Left; break;
                    }
                    break;

                // Date fields get the fixed 420 Pixel width, so they do not share the Star space.
                case DateField _:
                    minimumWidth = DateColumnWidth; unitType = ReportGridUnitType.Pixel; break;

                case StringListField _:
                case OpenStringListField _:
                    minimumWidth = 1; unitType = ReportGridUnitType.Star; break;
            }

            string label = ValueHelperFactory.GetHelper(field).GetLabel();

            // No font argument is passed here, so the ColumnOption constructor's default for that
            // parameter applies.
            return new ColumnOption(label,
                                    field.Id,
                                    new ReportGridLength(minimumWidth, unitType),
                                    isNeeded,
                                    cellsHorizontalAlignment: justification.ToString());
        }
    }
}
