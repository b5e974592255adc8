/*
 * Wraps a report column option or a form field so either can stand as a column choice. ToString
 * gives the option's label or the field's label from its value helper.
 */
using BatMobile.Site.Audit.Elements.Export.Columns;
using BatMobile.Site.Reserve.Forms;
using SolbeRia.Forms.Core.Fields;

namespace BatMobile.Site.Audit.Elements.Options
{
    public class ColumnOptionViewModel
    {
        public ReportColumnOption ColumnOption { get; set; }
        public ColumnOptionViewModel(ReportColumnOption columnOption)
        {
            ColumnOption = columnOption;
        }

        public override string ToString() => ColumnOption.ValueToString();
    }

    public class FieldColumnOptionViewModel : ColumnOptionViewModel
    {
        public IField Field { get; set; }

        /// <summary>
        /// A field option carries None, and ImportOptionInTemplate stores its field id instead of a
        /// tag.
        /// </summary>
        public FieldColumnOptionViewModel(IField field) : base(ReportColumnOption.None)
        {
            Field = field;
        }

        public override string ToString() => ValueHelperFactory.GetHelper(Field).GetLabel();
    }
}
