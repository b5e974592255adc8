/*
 * Builds export ColumnOption values for a reserve report in two ways. CreateFromColumn starts from
 * a predefined ReportColumnOption and takes its title, length, font and justification from
 * extension methods on the column, with the data key coming from ColumnTags. CreateFromFieldColumn
 * starts from a form field instead. It picks width, grid unit and justification by field type and,
 * for custom fields, by id. It then takes the title from the field's value helper and uses the
 * field id as the data key.
 */
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Site.Reserve.Forms.Values;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Fields.Lists;

namespace BatMobile.Site.Reserve.Export.Columns
{
    public static class ColumnOptionFactory
    {
        public static readonly double IdColumnWidth = 240;
        public static readonly double PhotoColumnWidth = 150;
        public static readonly double PhotosColumnWidth = 1131;
        /// <summary>
        /// Only DateColumnWidth is used in this class, always paired with ReportGridUnitType.Pixel,
        /// so a date column is a fixed 420 pixels wide.
        /// </summary>
        public static readonly double DateColumnWidth = 420;
        public static readonly double StateColumnWidth = 460;

        public static ColumnOption CreateFromColumn(ReportColumnOption column, Report report, bool isNeeded)
        {
            var title = column.ValueToTitleString(report);
            var dataKey = ColumnTags.GetReportColumnTag(column);
            var length = column.GetColumnLengthForExport();
            var font = column.GetColumnFont();
            var justification = column.GetJustificationForExport();

            // The font comes from the column here, whereas CreateFromFieldColumn passes null.
            // Justification is handed over as its enum name string.
            return new ColumnOption(title, dataKey, length, isNeeded, font, 0, true, justification.ToString());
        }

        public static ColumnOption CreateFromFieldColumn(IField field, bool isNeeded)
        {
            // These are the defaults: one star share, centered. Unknown custom ids, and field
            // types not matched below, keep them as they are.
            var width = 1.0;
            var lengthUnit = ReportGridUnitType.Star;
            var justification = JustificationValues.Center;

            switch (field)
            {
                case CustomField custom:
                    switch (custom.Id)
                    {
                        // These four ids get one star, which is the same as the default. Listing
                        // them only makes their sizing explicit.
                        case "LotFieldId":
                        case "EntrepriseFieldId":
                        case "EtapeFieldId":
                        case "LocalisationFieldId":
                            width = 1.0;
                            lengthUnit = ReportGridUnitType.Star;
                            break;

                        // A 2.0 star column takes twice the share of a 1.0 star column. For
                        // example, beside three 1.0 star columns it gets 2/5 of the star space. It
                        // is also left aligned.
                        case "IntituleFieldId":
                            width = 2.0;
                            lengthUnit = ReportGridUnitType.Star;

                            justification = JustificationValues.Left;

                            break;

                        // This custom field is sized like a DateField, at a fixed pixel width
                        // instead of a star share.
                        case "DateButoirFieldId":
                            width = ColumnOptionFactory.DateColumnWidth;
                            lengthUnit = ReportGridUnitType.Pixel;
                            break;

                        // Keeps the default one star width but is left aligned, like the title
                        // column.
                        case "ObservationFieldId":
                            width = 1.0;
                            lengthUnit = ReportGridUnitType.Star;

                            justification = JustificationValues.Left;

                            break;
                    }
                    break;

                case DateField _:
                    width = ColumnOptionFactory.DateColumnWidth;
                    lengthUnit = ReportGridUnitType.Pixel;
                    break;

                case StringListField _:
                case OpenStringListField _:
                    width = 1.0;
                    lengthUnit = ReportGridUnitType.Star;
                    break;

                default:
                    break;
            }

            // The label comes from the helper that ReserveValueHelperFactory picks for this field,
            // not from the field itself.
            var title = ReserveValueHelperFactory.GetHelper(field).GetLabel();

            var length = new ReportGridLength(width, lengthUnit);

            // The font is null here, and the field id doubles as the data key that rows are
            // matched on.
            return new ColumnOption(title, field.Id, length, isNeeded, null, 0, true, justification.ToString());
        }
    }
}
