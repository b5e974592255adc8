/*
 * Adapts the option-based string list helper to the reserve value-helper contract; GetValue is not
 * overridden, so the base result passes through unchanged.
 */
using SolbeRia.Forms.Core;
using SolbeRia.Forms.Core.Fields.Lists;
using SolbeRia.Forms.Core.Fields.Lists.Options;

namespace BatMobile.Site.Reserve.Forms.CoreFields
{
    public class ReserveStringListValueHelper : StringListValueHelper, Values.IReserveFieldValueHelper<IOptionWithId<string>>
    {
        public ReserveStringListValueHelper( SolbeRia.Forms.Core.Fields.ICoreField<IOptionWithId<string>> field ) : base( field )
        {
        }

        public string GetLabel()
        {
            return this._field.Label;
        }

        public string ValueToSort( SolbeRia.Forms.Core.Values.IFormValues formValues )
        { 
            // Sorts by the inherited string form of the selection, not by the option object
            // itself.
            return ValueToString( formValues );
        }
    }
}
