/*
 * Exposes the label of the reserve's parent project as a read-only string field, compared with the
 * default string comparer.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Wording;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class ReservePlanValueHelper : LegacyFieldValueHelper<string>
    {
        public ReservePlanValueHelper(IField field) : base(field)
        {

        }

        public override string GetValue(IFormValues formvalues)
        {
            // Returns null when the reserve has no parent project, whereas ValueToString below
            // maps that case to an empty string for display.
            return (formvalues as ReserveModelBase).GetParentProject()?.Label;
        }

        public override string ValueToString(IFormValues formvalues)
        {
            return (formvalues as ReserveModelBase).GetParentProject()?.Label ?? string.Empty;
        }

        public override string GetDefaultLabel()
        {
            return Business.planTitle;
        }

        public override IComparer<string> GetValueComparer()
        {
            return Comparer<string>.Default;
        }
    }
}
