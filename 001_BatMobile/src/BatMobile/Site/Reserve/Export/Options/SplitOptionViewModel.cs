/*
 * Wraps a SplitOption so a list can display it by its wording: ToString returns the option's
 * ValueToString text.
 */
using SolbeRia.Forms.Core.Fields;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Export.Options
{
    public class SplitOptionViewModel
    {
        public SplitOption SplitOption { get; set; }

        public SplitOptionViewModel(SplitOption splitOption)
        {
            SplitOption = splitOption;
        }
        public override string ToString()
        {
            return SplitOption.ValueToString();
        }
    }
}
