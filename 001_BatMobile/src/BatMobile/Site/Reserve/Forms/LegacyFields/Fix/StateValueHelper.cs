/*
 * Read-only legacy field exposing a reserve's integer state, with the number's own text as its
 * display.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Wording;
using SolbeRia.Forms.Core.Fields;
using System;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class StateValueHelper : LegacyFieldValueHelper<int>
    {
        public StateValueHelper(IField field) : base(field)
        {
        }

        protected override int GetValue(ReserveModelBase reserve)
        {
            return reserve.State;
        }

        protected override string ValueToString(ReserveModelBase reserve)
        {
            // The displayed text is the raw number, for example "3", with no label mapping.
            return reserve.State.ToString();
        }

        public override void SetValue(ReserveModelBase reserve, int value)
        {
            // Writing is unsupported: any call throws.
            throw new NotImplementedException();
        }

        public override string GetDefaultLabel()
        {
            return Business.stateTitle;
        }

        public override IComparer<int> GetValueComparer()
        {
            // The numeric comparison orders 2 before 10, which ordering the text would not do.
            return Comparer<int>.Default;
        }
    }
}
