/*
 * Extends the inherited multiple string list value helper with the reserve field helper members: a
 * label read from the wrapped field and a sort key.
 */
using System.Collections.Generic;
using BatMobile.Site.Reserve.Forms.Values;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Lists.MultipleList;
using SolbeRia.Forms.Core.Fields.Lists.Options;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.CoreFields
{
    public class ReserveMultipleStringListValueHelper : MultipleStringListValueHelper, IReserveFieldValueHelper<IEnumerable<IOptionWithId<string>>>
    {
        public ReserveMultipleStringListValueHelper(ICoreField<IEnumerable<IOptionWithId<string>>> field) : base(field)
        {
        }

        public string GetLabel()
        {
            // The label is read through the IField view of the inherited field.
            return ((IField)_field).Label;
        }

        public string ValueToSort(IFormValues formValues)
        {
            // The sort key is the ValueToString output, so values order as strings.
            return ValueToString(formValues);
        }
    }
}
