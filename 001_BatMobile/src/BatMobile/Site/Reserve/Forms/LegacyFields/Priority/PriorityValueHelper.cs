/*
 * Reads and writes a reserve's priority as its enum name under the "PriorityFieldId" key of the
 * form values, and supplies its label, display text, sort key and comparer.
 */
using System.Collections.Generic;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Item;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Priority
{
    public class PriorityValueHelper : LegacyFieldValueHelper<ReservePriority>
	{
        public PriorityValueHelper(IField field)
            : base(field)
        {

        }
        public override ReservePriority GetValue(IFormValues reserve)
        {
            // A missing key, a non-string value or text that does not parse all fall back to
            // Average; Enum.TryParse also accepts numeric text such as "2".
            if (reserve.FormValues.ContainsKey("PriorityFieldId") && System.Enum.TryParse<ReservePriority> (reserve.FormValues["PriorityFieldId"] as string, out ReservePriority p))
                return p;
            return ReservePriority.Average;
        }

        public override string ValueToString(IFormValues reserve)
        {
            return GetValue(reserve).ValueToString();
        }

        public override string GetDefaultLabel()
		{
			return BatMobile.Wording.Business.priority;
        }

        public override string ValueToSort(IFormValues formValues)
        {
            // Only ReserveModelBase instances sort by the enum's underlying integer, so a member
            // whose value is 2 yields "2"; other form values use the base key.
            if (formValues is ReserveModelBase rmb)
                return ((int)GetValue(rmb)).ToString();
            return base.ValueToSort(formValues);
        }
        
        public override IComparer<ReservePriority> GetValueComparer()
        {
            return Comparer<ReservePriority>.Default;
        }
        public override void SetValue(IFormValues reserve, ReservePriority value)
        {
            // GetValue reads back the name stored here.
            reserve.FormValues["PriorityFieldId"] = value.ToString();     
        }
    }
}
