/*
 * Wraps a string option and maps a null base value to an empty string, so Value is never null.
 */
using SolbeRia.Forms.Core.Fields.Lists.Options;

namespace BatMobile.Site.Reserve.Forms.CoreFields.Lists
{
    public class StringOptionViewModel : OptionViewModel <string>
    {
        public override string Value => base.Value ?? string.Empty;

        public StringOptionViewModel (StringOptionWithId option)
            : base ( option )
        {
        }
    }
}
