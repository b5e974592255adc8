/*
 * Exposes the reserve's integer State as a field value, compared numerically with the default int
 * comparer.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Wording;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class ReserveStateValueHelper : LegacyFieldValueHelper<int>
    {
        public ReserveStateValueHelper(IField field) : base(field)
        {

        }

        public override int GetValue(IFormValues formValues)
        {
            return (formValues as ReserveModelBase).State;
        }

        public override string ValueToString(IFormValues formValues)
        {
            // Display text is the plain decimal number of the state, for example 3 becomes "3",
            // with no wording lookup.
            return (formValues as ReserveModelBase).State.ToString();
        }

        public override string GetDefaultLabel()
        {
            return Business.stateTitle;
        }

        public override IComparer<int> GetValueComparer()
        {
            return Comparer<int>.Default;
        }
    }
}
