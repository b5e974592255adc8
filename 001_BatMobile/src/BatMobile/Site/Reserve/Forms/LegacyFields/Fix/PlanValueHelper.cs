/*
 * Read-only legacy field showing the label of the reserve's parent project as both its value and
 * its text.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Wording;
using SolbeRia.Forms.Core.Fields;
using System;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class PlanValueHelper : LegacyFieldValueHelper<string>
    {
        public PlanValueHelper(IField field) : base(field)
        {
        }

        protected override string GetValue(ReserveModelBase reserve)
        {
            // This is null when the reserve has no parent project or the label is null.
            return reserve.GetParentProject()?.Label;
        }

        protected override string ValueToString(ReserveModelBase reserve)
        {
            // Unlike GetValue, a missing project displays as an empty string.
            return reserve.GetParentProject()?.Label ?? string.Empty;
        }

        public override void SetValue(ReserveModelBase reserve, string value)
        {
            // Writing is unsupported: any call throws.
            throw new NotImplementedException();
        }

        public override string GetDefaultLabel()
        {
            return Business.planTitle;
        }

        public override IComparer<string> GetValueComparer()
        {
            // The default comparer sorts null values before any label.
            return Comparer<string>.Default;
        }
    }
}
