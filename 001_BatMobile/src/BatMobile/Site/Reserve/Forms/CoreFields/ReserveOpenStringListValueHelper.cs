/*
 * Adapts the open string list helper to the reserve value-helper contract, adding the field label
 * and a sort key.
 */
using SolbeRia.Forms.Core;
using SolbeRia.Forms.Core.Fields.Lists;

namespace BatMobile.Site.Reserve.Forms.CoreFields
{
    public class ReserveOpenStringListValueHelper : OpenStringListValueHelper, Values.IReserveFieldValueHelper<string>
    {
        public ReserveOpenStringListValueHelper( SolbeRia.Forms.Core.Fields.ICoreField<string> field ) : base( field )
        {
        }

        public override string GetValue( SolbeRia.Forms.Core.Values.IFormValues formValues )
        {
            string result = base.GetValue( formValues );
            // Empty text from the base becomes null, so callers get one "no value" state: "" gives
            // null, "abc" stays "abc".
            return string.IsNullOrEmpty( result ) ? null : result;
        }

        public string GetLabel()
        {
            return this._field.Label;
        }

        public string ValueToSort( SolbeRia.Forms.Core.Values.IFormValues formValues )
        { 
            // The sort key is the inherited string form, so sorting follows displayed text.
            return ValueToString( formValues );
        }
    }
}
