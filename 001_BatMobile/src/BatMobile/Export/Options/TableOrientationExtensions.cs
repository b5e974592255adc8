/*
 * Gives TableOrientation values display text and a view-model wrapper whose ToString shows that
 * text, and reads the orientation stored on a ReportOptionsTemplateModel.
 */
using BatMobile.SDK.Loc;
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Export.Options
{
    public static class TableOrientationExtensions
    {
        /// <summary>
        /// Only Columns and Lines have wording; any other value, such as a stored number matching
        /// no member, shows as an empty string.
        /// </summary>
        public static string ValueToString(this TableOrientation orientation)
        {
            switch (orientation)
            {
                case TableOrientation.Columns: return BatMobile.Wording.Business.reportTableOrientationColumns;
                case TableOrientation.Lines: return BatMobile.Wording.Business.reportTableOrientationLines;
            }
            return string.Empty;
        }

        public static TableOrientationViewModel ToViewModel(this TableOrientation orientation)
        {
            return new TableOrientationViewModel(orientation);
        }

        /// <summary>
        /// Converts the template's stored SelectedTableOrientation with a plain cast, with no check
        /// that the result names a defined member.
        /// </summary>
        public static TableOrientation GetSelectedTableOrientation(this BatMobile.Site.Reserve.Export.Options.ReportOptionsTemplateModel template)
        {
            return (TableOrientation)template.SelectedTableOrientation;
        }
    }

    public class TableOrientationViewModel
    {
        public TableOrientation TableOrientation { get; set; }

        public TableOrientationViewModel(TableOrientation orientation)
        {
            TableOrientation = orientation;
        }

        public override string ToString()
        {
            return TableOrientation.ValueToString();
        }
    }
}
